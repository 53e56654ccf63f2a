// Stand-ins for Unity namespaces that the game names only in `using` lines: Unity Analytics,
// Unity's assertions and Unity IAP's receipt validation. Each holds one of its real types so the
// namespace exists.
using System;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2 }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(message + " " + userMessage) { }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { }
}

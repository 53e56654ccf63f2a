// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB). Sign-in service: the SDK initialises,
// but a login answers with an error and nobody is ever logged in.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>Answers "not signed in": an error, and nobody logged in.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            callback?.Invoke(new LoginResult());
        }

        public static void LogOut() { }

        sealed class LoginResult : ILoginResult
        {
            public string Error => "Facebook sign-in is not available: not signed in";
            public bool Cancelled => false;
        }
    }
}

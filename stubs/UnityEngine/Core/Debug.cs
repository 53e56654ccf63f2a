// Stand-in for Unity's engine: Debug and its logger, writing to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        bool IsLogTypeAllowed(LogType logType);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType logType)
        {
            return logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        }
        public void Log(LogType logType, object message)
        {
            if (!IsLogTypeAllowed(logType)) return;
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
            // For an exception the condition is the exception's whole ToString and the trace is
            // the current stack, not the exception's own, unlike Unity, which passes the type and
            // message and the exception's trace.
            Application.RaiseLog(text, logType == LogType.Exception || logType == LogType.Error ? Environment.StackTrace : "", logType);
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger { get { return unityLogger; } }
        /// <summary>
        /// Always true in this stub; in Unity it is false in a non-development player.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { unityLogger.Log(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
    }
}

// Stand-in for UnityEngine.Debug: log lines go to the console with their level; drawing is plain.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;
        static void Write(string level, object message)
        {
            Console.WriteLine("[" + level + "] " + message);
            var type = level == "Log" ? LogType.Log : level == "Warning" ? LogType.Warning : level == "Error" ? LogType.Error : LogType.Exception;
            Application.RaiseLog(message?.ToString() ?? "Null", (message as Exception)?.StackTrace ?? "", type);
        }
        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        public static void Break() { }
    }
}

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
}

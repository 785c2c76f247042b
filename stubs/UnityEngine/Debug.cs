// Stand-in for UnityEngine.Debug: log lines go to the console with their level; drawing is plain.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message)
        {
            Console.WriteLine("[" + level + "] " + message);
            var type = level == "Log" ? LogType.Log : level == "Warning" ? LogType.Warning : level == "Error" ? LogType.Error : LogType.Exception;
            Application.RaiseLog(message?.ToString() ?? "Null", (message as Exception)?.StackTrace ?? "", type);
        }
        public static void Log(object message) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        /// <summary>
        /// Draws nothing in this stub. Unity draws the ray as a line in the Scene view, and in the
        /// Game view when gizmos are shown there.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }
}

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
}

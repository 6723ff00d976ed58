// Stands in for the Unity engine: Debug logging, to the console.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(LogType type, object message, Object context)
        {
            var text = message == null ? "Null" : message.ToString();
            var line = type == LogType.Log ? text : type + ": " + text;
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(line);
            else Console.Error.WriteLine(line);
            // As Unity reports it: an exception's condition is "Type: message", its trace the stack.
            if (message is Exception e) Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", type);
            else Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }

        // As in a release player, assertions are compiled out (UNITY_ASSERTIONS is not defined).
        [Conditional("UNITY_ASSERTIONS")]
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}

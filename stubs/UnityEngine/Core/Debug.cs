// Stand-in for UnityEngine.Debug (Unity engine): logs to the console and to Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        internal static void Write(LogType type, object message, Exception exception = null)
        {
            var logger = unityLogger;
            if (!logger.logEnabled || !logger.IsLogTypeAllowed(type)) return;
            var text = exception != null ? $"{exception.GetType().FullName}: {exception.Message}" : message is null ? "Null" : message.ToString();
            var stack = exception?.StackTrace ?? (type == LogType.Error || type == LogType.Assert ? new StackTrace(2, false).ToString() : "");
            var line = type switch { LogType.Warning => "Warning: " + text, LogType.Log => text, _ => type + ": " + text };
            if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line);
            else Console.Error.WriteLine(exception != null ? line + Environment.NewLine + exception.StackTrace : line);
            Application.RaiseLog(text, stack, type);
        }


        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, null, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, null, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }
}

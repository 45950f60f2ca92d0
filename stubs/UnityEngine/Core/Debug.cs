// Stand-in for the Unity engine: Debug and its logger; lines go to the console screen and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled || (logType != LogType.Exception && logType > filterLogType)) return;
            var text = message == null ? "Null" : message is Exception e ? e.GetType().Name + ": " + e.Message + Where(e) : message.ToString();
            var trace = message is Exception ex ? ex.StackTrace ?? "" : "";
            Engine.Show(logType == LogType.Log ? "log" : logType == LogType.Warning ? "warning" : "error", text);
            Application.RaiseLog(text, trace, logType);
        }
        // The innermost frame where an exception was thrown, e.g. " (at Main.TalkView.OnEnter)".
        static string Where(Exception e)
        {
            var line = (e.StackTrace ?? "").Split('\n')[0].Trim();
            var paren = line.IndexOf('(');
            return line.StartsWith("at ") ? " (" + (paren > 0 ? line.Substring(0, paren) : line) + ")" : "";
        }
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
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
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }
}

// Stand-in for the Unity engine: Debug and its logger (a development build); lines go to the console screen
// and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            var e = message as Exception;
            var text = message == null ? "Null" : e != null ? e.GetType().Name + ": " + e.Message + Where(e) : message.ToString();
            Engine.Show(logType == LogType.Log ? "log" : logType == LogType.Warning ? "warning" : "error", text);
            // The condition passed to logMessageReceived includes the " (at ...)" suffix of an
            // exception, while Unity passes only the type and message there and gives the frames
            // in the stack trace.
            Application.RaiseLog(text, e?.StackTrace ?? "", logType);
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
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { unityLogger.Log(LogType.Exception, exception); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }
}

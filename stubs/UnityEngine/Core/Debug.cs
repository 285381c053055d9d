// Stand-in for UnityEngine.Debug (headless engine stand-in): every log is one line on standard output.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Set by the host; off unless it is asked for a debug build.</summary>
        public static bool isDebugBuild { get; set; }

        static void Write(string prefix, object message)
        {
            string text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " | ");
            Console.Out.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception)
        {
            string where = exception.StackTrace == null ? null
                : string.Join(" <- ", exception.StackTrace.Split('\n').Take(3).Select(l => l.Trim()));
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message + (where == null ? "" : " (" + where + ")"));
        }
    }
}

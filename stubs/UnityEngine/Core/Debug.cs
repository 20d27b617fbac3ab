// Engine stand-in: UnityEngine.Debug; every line goes through logSink with a prefix telling its kind.
using System;

namespace UnityEngine {
    public static class Debug {
        /// <summary>Where log lines go ("[log] ...", "[warning] ...", "[error] ...", "[exception] ..."); the console by default.</summary>
        public static Action<string> logSink = Console.WriteLine;

        static void Write(string prefix, object message) {
            logSink?.Invoke(prefix + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message) {
            Write("[log] ", message);
        }

        public static void LogWarning(object message) {
            Write("[warning] ", message);
        }

        public static void LogError(object message) {
            Write("[error] ", message);
        }

        public static void LogException(Exception exception) {
            Write("[exception] ", exception);
        }
    }
}

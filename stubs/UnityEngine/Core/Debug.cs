// Stand-in for UnityEngine.Debug, writing to the console (Unity engine; not rebuilt).
using System;

namespace UnityEngine
{
    public class Debug
    {
        /// <summary>
        /// Always false in this stub, while Unity gives true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        /// <summary>
        /// The context is ignored here, whereas Unity links the message to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        static void Write(LogType type, object message)
        {
            Write(type, message?.ToString() ?? "Null", null);
        }

        internal static void Write(LogType type, string text, string stackTrace)
        {
            string tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error";
            Console.Out.WriteLine("[" + tag + "] " + text);
            if (type == LogType.Exception && stackTrace != null)
            {
                Console.Out.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}

// Stand-in for Unity's Debug (UnityEngine): log lines written to standard output (errors prefixed "Error: ").
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        /// <summary>
        /// The context object is ignored, as in each overload below; Unity uses it to link the
        /// console message to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) =>
            Console.Out.WriteLine("Error: " + exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
    }
}

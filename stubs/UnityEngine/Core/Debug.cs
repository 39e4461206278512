// Stand-in for Unity's UnityEngine.Debug: writes log messages to the console (warnings and errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(Text(message));

        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message));

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}

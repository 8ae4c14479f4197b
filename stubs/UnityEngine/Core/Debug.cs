// Stand-in for Unity's Debug (UnityEngine): log messages to standard output; the draw calls draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message, Object context = null)
        {
            Console.WriteLine(Text(message));
        }

        public static void LogWarning(object message, Object context = null)
        {
            Console.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message, Object context = null)
        {
            Console.WriteLine("Error: " + Text(message));
        }

        // Raised for each logged exception; the host listens (the tests fail on one).
        public static event Action<Exception> ExceptionLogged;

        public static void LogException(Exception exception, Object context = null)
        {
            Console.WriteLine("Exception: " + exception);
            ExceptionLogged?.Invoke(exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}

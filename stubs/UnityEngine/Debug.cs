// Stand-in for the Unity engine: Debug, printing to standard output. Errors and exceptions are counted so that
// the host and the tests can tell a clean run.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return false; } }

        /// <summary>Errors and exceptions logged since the last Reset.</summary>
        public static int ErrorCount { get; private set; }
        public static string LastError { get; private set; }

        /// <summary>Every line logged goes here as well as to standard output.</summary>
        public static event Action<string> Logged;

        public static void ResetCounts()
        {
            ErrorCount = 0;
            LastError = null;
        }

        static void Write(string line)
        {
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message)
        {
            ErrorCount++;
            LastError = message == null ? "Null" : message.ToString();
            Write("Error: " + LastError);
        }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            ErrorCount++;
            LastError = exception.ToString();
            Write("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

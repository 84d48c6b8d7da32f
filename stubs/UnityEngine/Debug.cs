// Stand-in for the Unity engine (UnityEngine.Debug): log lines on the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Not in Unity: silences Log and LogFormat only, never warnings or errors.
        /// </summary>
        public static bool Quiet;
        public static void Log(object message) { if (!Quiet) Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Error: " + exception); }
    }
}

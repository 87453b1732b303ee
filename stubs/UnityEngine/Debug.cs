// Stands in for UnityEngine.Debug: log lines go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always true here, while Unity gives false in a release player.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }
}

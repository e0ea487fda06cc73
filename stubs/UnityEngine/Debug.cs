// Stand-in for the engine's Debug: log messages go to the console (standard error); Break does nothing in a player.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context = null)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message, Object context = null)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception, Object context = null)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }

        public static void Break()
        {
        }
    }
}

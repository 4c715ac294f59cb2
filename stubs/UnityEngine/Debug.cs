// Stand-in for the Unity engine: only the members that the package calls.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes to standard error, unlike Unity, which logs to its console.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

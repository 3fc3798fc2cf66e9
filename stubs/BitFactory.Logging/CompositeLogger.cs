// Stand-in for the BitFactory.Logging library, which no package registry serves: only the
// CompositeLogger members that this code base calls, each writing its message with its level
// to standard error.
using System;

namespace BitFactory.Logging
{
    public class CompositeLogger
    {
        public void LogInfo(string message) => Write("INFO", message);

        public void LogDebug(string message) => Write("DEBUG", message);

        public void LogError(string message) => Write("ERROR", message);

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
        }
    }
}

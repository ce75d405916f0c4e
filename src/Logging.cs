using System;

namespace Torritix.MupTools.Logging
{
    public enum LogLevel
    {
        Normal,
        ERROR
    }

    public enum LogCategory
    {
        Error,
        Information
    }

    /// <summary>
    /// Writes each log message as one line on the console, prefixed with its category, or with its
    /// level where no category is given.
    /// </summary>
    public class LogToConfiguredMethods
    {
        public static readonly LogToConfiguredMethods Instance = new LogToConfiguredMethods();

        public void WriteDominionLogCLI(String message, LogLevel level, LogCategory category)
        {
            Console.WriteLine(category + ": " + message);
        }

        public void WriteDominionLogCLI(String message, LogLevel level)
        {
            Console.WriteLine(level + ": " + message);
        }
    }
}

/*
 * Formats each log entry as tab-separated text led by its level; errors add the exception message
 * and stack trace, and every entry is passed to WriteFile.
 */
using System;

namespace Reactor {
    public static class Log {
        public static void Info(string text)
        {
            WriteFile("Info\t" + text);
        }

        public static void Error(string text, Exception ex)
        {
            WriteFile("Error\t" + text + "\t" + ex.Message + "\t" + ex.StackTrace);
        }

        private static bool firstLog = true;
        private static void WriteFile(string text)
        {
        }
    }
}

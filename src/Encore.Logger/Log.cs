using System;
using System.Diagnostics;

namespace Encore.Logger
{
    /// <summary>
    /// The product's log: each entry is written through System.Diagnostics.Trace with its level and
    /// the type that wrote it.
    /// </summary>
    public static class Log
    {
        public static void LogDebug(string message, Type source)
        {
            Write("DEBUG", message, source);
        }

        public static void LogWarn(string message, Type source)
        {
            Write("WARN", message, source);
        }

        public static void LogError(string message, Type source)
        {
            Write("ERROR", message, source);
        }

        public static void LogError(string message, System.Exception exception, Type source)
        {
            Write("ERROR", message + Environment.NewLine + exception, source);
        }

        private static void Write(string level, string message, Type source)
        {
            Trace.WriteLine(string.Format("{0:u} {1} [{2}] {3}", DateTime.UtcNow, level, source == null ? string.Empty : source.FullName, message));
        }
    }
}

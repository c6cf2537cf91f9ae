/*
 * Nests the log level enum and the log callback type, so callers write Definations.LogLevel and
 * Definations.LogHandler. The level order is Trace, Debug, Error.
 */
using System;

namespace Rain
{
    public class Definations
    {
        public enum LogLevel
        {
            Trace,
            Debug,
            Error
        }

        public delegate void LogHandler(string message, LogLevel level, Exception ex);
    }
}

using System;
using System.Diagnostics;

namespace PowerSeries.Common.Logging
{
    /// <summary>
    /// Writes one trace line per message: time, severity and text.
    /// </summary>
    public static class Logger
    {
        public enum LogSeverity
        {
            Information
        }

        public static void Log(LogSeverity severity, string message)
        {
            Trace.WriteLine(string.Format("{0:O} {1} {2}", DateTime.Now, severity, message));
        }
    }
}

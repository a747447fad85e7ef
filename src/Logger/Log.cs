using System;
using System.Diagnostics;

namespace Encore.Logger
{
    /// <summary>
    /// Writes errors to System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes an error and the exception that caused it.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="source">The class that reports the error.</param>
        public static void LogError(string message, System.Exception exception, Type source)
        {
            Trace.TraceError("{0}: {1} {2}", source.FullName, message, exception);
        }

        /// <summary>
        /// Writes an error.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="source">The class that reports the error.</param>
        public static void LogError(string message, Type source)
        {
            Trace.TraceError("{0}: {1}", source.FullName, message);
        }
    }
}

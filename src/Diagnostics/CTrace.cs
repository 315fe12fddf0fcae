using System;
using System.Diagnostics;

namespace Allador.Diagnostics
{
    /// <summary>
    /// Writes caught exceptions to the program's trace listeners.
    /// </summary>
    public static class CTrace
    {
        /// <summary>
        /// Traces an exception as an error.
        /// </summary>
        /// <param name="stackTrace">The stack trace of the exception</param>
        /// <param name="message">The message of the exception</param>
        /// <param name="details">What was being done, such as the SQL or the command</param>
        public static void TraceException(String stackTrace, String message, String details)
        {
            Trace.TraceError("{0}{3}{1}{3}{2}", message, details, stackTrace, Environment.NewLine);
        }
    }
}

/*
 * Stand-in for the pendant framework's exception handler (DRAVEVIO.Robotics.Tps.Resources): every
 * call reports the sender, the method and the exception through the program's trace;
 * GenerateException then throws a GeneralException with the given message and the exception as
 * its cause. Also the program's trace itself (DRAVEVIO.Robotics.Diagnostics.Trace).
 */
using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    /// <summary>
    /// Reports exceptions the views catch.
    /// </summary>
    public static class ExceptionHandler
    {
        /// <summary>
        /// Reports an exception the caller handles (and swallows).
        /// </summary>
        public static void HandleException(object sender, string method, Exception ex)
        {
            Report("Handled", sender, method, ex);
        }

        /// <summary>
        /// Reports an exception the caller passes on (with its own throw).
        /// </summary>
        public static void ReThrowException(object sender, string method, Exception ex)
        {
            Report("Rethrown", sender, method, ex);
        }

        /// <summary>
        /// Traces a system exception the caller handles.
        /// </summary>
        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex)
        {
            Report("Traced", sender, method, ex);
        }

        /// <summary>
        /// Reports the exception and throws a GeneralException with the message and the exception
        /// as its cause.
        /// </summary>
        public static void GenerateException(object sender, string method, Exception ex, string message)
        {
            Report("Generated", sender, method, ex);
            throw new GeneralException(ex, method, NameOf(sender), message);
        }

        private static void Report(string kind, object sender, string method, Exception ex)
        {
            DRAVEVIO.Robotics.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} exception in {1}.{2}: {3}",
                kind, NameOf(sender), method, ex));
        }

        private static string NameOf(object sender)
        {
            return sender == null ? "(none)" : sender as string ?? sender.GetType().FullName;
        }
    }
}

namespace DRAVEVIO.Robotics.Diagnostics
{
    /// <summary>
    /// The program's trace.
    /// </summary>
    public static class Trace
    {
        /// <summary>
        /// Writes a line to the program's trace (System.Diagnostics.Trace and its listeners).
        /// </summary>
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message, "DRAVEVIO");
        }
    }
}

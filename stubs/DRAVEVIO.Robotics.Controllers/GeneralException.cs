// Stand-in for the controller API's general exception: the error type every controller call
// throws, carrying a message, the method and class that raised it, and the cause.

using System;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Error raised by the controller API and by code that reports controller-related failures.
    /// </summary>
    [Serializable]
    public class GeneralException : Exception
    {
        /// <summary>Method that raised the error.</summary>
        private readonly string _method;

        /// <summary>
        /// Creates the error from a message, the raising method and class, and extra information
        /// appended to the message when not empty.
        /// </summary>
        public GeneralException(string message, string method, string className, string info)
            : base(string.IsNullOrEmpty(info) ? message : message + " " + info)
        {
            _method = method;
            Source = className;
        }

        /// <summary>
        /// Creates the error from its cause, the raising method and class, and the message.
        /// </summary>
        public GeneralException(Exception innerException, string method, string className, string message)
            : base(message, innerException)
        {
            _method = method;
            Source = className;
        }

        /// <summary>Creates the error the simulated controller raises.</summary>
        internal GeneralException(string message)
            : base(message)
        {
            _method = string.Empty;
            Source = "Controller";
        }

        /// <summary>Message, prefixed with the raising method when known.</summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(_method) ? base.ToString() : _method + ": " + base.ToString();
        }
    }
}

using System;

namespace Bravaza.Model
{
    /// <summary>
    /// Event arguments for when an exception occurs.
    /// </summary>
    public class ExceptionArgs : EventArgs
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="error">Occured exception.</param>
        public ExceptionArgs(Exception error)
        {
            // The exception is stored as given, so Error may be null when the caller passes null.
            Error = error;
        }

        /// <summary>
        /// Error.
        /// </summary>
        public Exception Error { get; set; }
    }
}

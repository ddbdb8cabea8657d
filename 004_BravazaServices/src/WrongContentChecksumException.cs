using System;

namespace Bravaza.Services {
    /// <summary>
    /// This exception is thrown when a metadata bundle cannot be unpacked
    /// because its internal checksum is wrong, means something
    /// has changed.
    /// </summary>
    public class WrongContentChecksumException : Exception {
        /// <summary>
        /// Carries no message or inner exception. The exception type alone signals the mismatch.
        /// </summary>
        public WrongContentChecksumException() {
        }
    }
}

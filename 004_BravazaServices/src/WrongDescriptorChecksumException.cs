using System;

namespace Bravaza.Services {
    /// <summary>
    /// This exception is thrown when a metadata descriptor cannot be unpacked
    /// because its internal checksum is wrong, means something
    /// has changed.
    /// </summary>
    public class WrongDescriptorChecksumException : Exception {
        /// <summary>
        /// Carries no message or inner exception. The exception type alone signals the mismatch.
        /// </summary>
        public WrongDescriptorChecksumException() {
        }
    }
}

using System;

namespace Bravaza.Model
{
    /// <summary>
    /// Thrown when delete store fails in LocalDB, but succeeds on the server.
    /// </summary>
    public class UnableToDeleteStoreException : Exception
    {
        /// <summary>
        /// Carries no message or inner exception; the type alone shows that the local cache write
        /// failed.
        /// </summary>
        public UnableToDeleteStoreException()
        {
        }
    }
}

// Stands in for the ESENT engine and its managed API (ManagedEsent): the exceptions it raises.
using System;

namespace Microsoft.Isam.Esent
{
    /// <summary>
    /// Base of every error the database raises.
    /// </summary>
    public class EsentException : Exception
    {
        public EsentException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.Isam.Esent.Interop
{
    /// <summary>
    /// An insert or update would give a unique index two entries with the same key.
    /// </summary>
    public class EsentKeyDuplicateException : EsentException
    {
        public EsentKeyDuplicateException() : base("Illegal duplicate key")
        {
        }
    }

    /// <summary>
    /// Another session changed the same row and has not committed yet, or committed after this
    /// session's transaction began.
    /// </summary>
    public class EsentWriteConflictException : EsentException
    {
        public EsentWriteConflictException() : base("Write lock failed due to outstanding write lock")
        {
        }
    }
}

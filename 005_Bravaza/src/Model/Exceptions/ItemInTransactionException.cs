using System;

namespace Bravaza.Model.Exceptions
{
    /// <summary>
    /// Thrown when an item is part of a database transaction that has not been committed yet.
    /// </summary>
    public class ItemInTransactionException : Exception
    {
        public ItemInTransactionException()
        {
        }
    }
}

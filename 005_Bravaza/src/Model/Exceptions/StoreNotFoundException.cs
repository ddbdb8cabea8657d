using System;
using Bravaza.Common;

namespace Bravaza.Model.Exceptions
{
    /// <summary>
    /// Thrown when a store is neither known locally nor found on the server.
    /// </summary>
    public class StoreNotFoundException : Exception
    {
        public StoreNotFoundException(BravazaGuid storeGuid)
            : base("Store not found: " + storeGuid)
        {
            StoreGuid = storeGuid;
        }

        public BravazaGuid StoreGuid { get; private set; }
    }
}

using Microsoft.Isam.Esent.Interop;

namespace Bravaza.Model.Database
{
    /// <summary>
    /// One session on the local database, opened by LocalDB.CreateConnection and ended by
    /// LocalDB.EndConnection. A connection opened with a transaction writes nothing that other
    /// connections see until it is committed.
    /// </summary>
    public class DBConnection
    {
        internal DBConnection(Session session, JET_DBID dbid, bool inTransaction)
        {
            Session = session;
            DbId = dbid;
            InTransaction = inTransaction;
        }

        public Session Session { get; private set; }

        internal JET_DBID DbId { get; private set; }

        internal bool InTransaction { get; set; }

        internal bool Ended { get; set; }
    }
}

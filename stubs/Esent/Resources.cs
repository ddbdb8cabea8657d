// Stands in for the ESENT engine and its managed API (ManagedEsent): the disposable wrappers
// around an instance, a session, an open table and a prepared update.
using System;
using System.Collections.Generic;

namespace Microsoft.Isam.Esent.Interop
{
    /// <summary>
    /// An instance holds the databases attached to it. Disposing it ends its use.
    /// </summary>
    public class Instance : IDisposable
    {
        internal readonly Dictionary<string, Database> Attached = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

        public Instance(string name)
        {
        }

        public void Init()
        {
        }

        public void Dispose()
        {
            lock (Database.Sync)
            {
                Attached.Clear();
            }
        }

        public static implicit operator JET_INSTANCE(Instance instance)
        {
            return new JET_INSTANCE { Instance = instance };
        }
    }

    /// <summary>
    /// A session holds at most one open transaction. Disposing the session rolls it back.
    /// </summary>
    public class Session : IDisposable
    {
        private readonly JET_SESID _sesid;

        public Session(JET_INSTANCE instance)
        {
            _sesid = new JET_SESID { Data = new SessionData { Instance = instance.Instance } };
        }

        public void Dispose()
        {
            if (_sesid.Data.Transaction != null)
            {
                Api.JetRollback(_sesid, RollbackTransactionGrbit.None);
            }
        }

        public static implicit operator JET_SESID(Session session)
        {
            return session._sesid;
        }
    }

    /// <summary>
    /// An open cursor on a table, on its primary index until another index is set.
    /// </summary>
    public class Table : IDisposable
    {
        private readonly JET_TABLEID _tableid;

        public Table(JET_SESID sesid, JET_DBID dbid, string name, OpenTableGrbit grbit)
        {
            _tableid = dbid.Database.OpenTable(sesid.Data, name);
        }

        public void Dispose()
        {
        }

        public static implicit operator JET_TABLEID(Table table)
        {
            return table._tableid;
        }
    }

    /// <summary>
    /// A prepared insert or replace on the cursor's table. Columns are set with Api.SetColumn;
    /// Save writes the row, and disposing without Save cancels it.
    /// </summary>
    public class Update : IDisposable
    {
        private readonly TableCursor _cursor;

        public Update(JET_SESID sesid, JET_TABLEID tableid, JET_prep prep)
        {
            _cursor = tableid.Cursor;
            _cursor.PrepareUpdate(prep);
        }

        public void Save()
        {
            _cursor.SaveUpdate();
        }

        public void Dispose()
        {
            _cursor.PreparedRow = null;
        }
    }
}

// Stands in for the ESENT engine and its managed API (ManagedEsent): the Api calls that the
// program makes, with ManagedEsent's names and parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Isam.Esent.Interop
{
    public static class Api
    {
        public static void JetCreateDatabase(JET_SESID sesid, string database, string connect, out JET_DBID dbid, CreateDatabaseGrbit grbit)
        {
            var path = Path.GetFullPath(database);
            lock (Database.Sync)
            {
                dbid = new JET_DBID { Database = Database.Create(path) };
                sesid.Data.Instance.Attached[path] = dbid.Database;
            }
        }

        public static void JetAttachDatabase(JET_SESID sesid, string database, AttachDatabaseGrbit grbit)
        {
            var path = Path.GetFullPath(database);
            lock (Database.Sync)
            {
                if (!sesid.Data.Instance.Attached.ContainsKey(path))
                {
                    sesid.Data.Instance.Attached[path] = Database.Load(path);
                }
            }
        }

        public static void JetOpenDatabase(JET_SESID sesid, string database, string connect, out JET_DBID dbid, OpenDatabaseGrbit grbit)
        {
            Database attached;
            lock (Database.Sync)
            {
                if (!sesid.Data.Instance.Attached.TryGetValue(Path.GetFullPath(database), out attached))
                {
                    throw new Esent.EsentException("Database " + database + " is not attached");
                }
            }
            dbid = new JET_DBID { Database = attached };
        }

        public static void JetBeginTransaction(JET_SESID sesid)
        {
            // Nesting throws in this stub, unlike ESENT, where a session can begin a transaction
            // inside an open one and commit or roll back each level on its own.
            if (sesid.Data.Transaction != null)
            {
                throw new Esent.EsentException("Session is already in a transaction");
            }
            sesid.Data.Transaction = Database.Begin();
        }

        public static void JetCommitTransaction(JET_SESID sesid, CommitTransactionGrbit grbit)
        {
            var transaction = TakeTransaction(sesid);
            Database.Commit(transaction);
        }

        public static void JetRollback(JET_SESID sesid, RollbackTransactionGrbit grbit)
        {
            Database.Rollback(TakeTransaction(sesid));
        }

        public static void JetCreateTable(JET_SESID sesid, JET_DBID dbid, string table, int pages, int density, out JET_TABLEID tableid)
        {
            dbid.Database.CreateTable(table);
            tableid = dbid.Database.OpenTable(sesid.Data, table);
        }

        public static void JetAddColumn(JET_SESID sesid, JET_TABLEID tableid, string column, JET_COLUMNDEF columndef, byte[] defaultValue, int defaultValueSize, out JET_COLUMNID columnid)
        {
            // The default value and its size are ignored in this stub, unlike ESENT, which gives
            // the column that value in rows where it was never set.
            columnid = new JET_COLUMNID { Index = tableid.Cursor.Database.AddColumn(tableid.Cursor.Table, column, columndef.coltyp) };
        }

        public static void JetCreateIndex2(JET_SESID sesid, JET_TABLEID tableid, JET_INDEXCREATE[] indexcreates, int numIndexCreates)
        {
            for (int i = 0; i < numIndexCreates; i++)
            {
                var create = indexcreates[i];
                tableid.Cursor.Database.CreateIndex(tableid.Cursor.Table, create.szIndexName, create.szKey.Substring(0, create.cbKey), create.grbit);
            }
        }

        /// <summary>
        /// The body is empty in this stub, unlike ESENT, where closing a table closes its cursor
        /// and frees what it holds.
        /// </summary>
        public static void JetCloseTable(JET_SESID sesid, JET_TABLEID tableid)
        {
        }

        public static IDictionary<string, JET_COLUMNID> GetColumnDictionary(JET_SESID sesid, JET_TABLEID tableid)
        {
            var columns = new Dictionary<string, JET_COLUMNID>(StringComparer.OrdinalIgnoreCase);
            lock (Database.Sync)
            {
                var view = tableid.Cursor.View;
                for (int i = 0; i < view.Columns.Count; i++)
                {
                    columns[view.Columns[i].Key] = new JET_COLUMNID { Index = i };
                }
            }
            return columns;
        }

        public static void JetSetCurrentIndex(JET_SESID sesid, JET_TABLEID tableid, string index)
        {
            tableid.Cursor.SetIndex(index);
        }

        public static void MakeKey(JET_SESID sesid, JET_TABLEID tableid, string data, Encoding encoding, MakeKeyGrbit grbit)
        {
            tableid.Cursor.MakeKey(data, grbit);
        }

        public static void MakeKey(JET_SESID sesid, JET_TABLEID tableid, int data, MakeKeyGrbit grbit)
        {
            tableid.Cursor.MakeKey(data, grbit);
        }

        public static bool TrySeek(JET_SESID sesid, JET_TABLEID tableid, SeekGrbit grbit)
        {
            return tableid.Cursor.Seek(grbit);
        }

        /// <summary>
        /// Only an inclusive upper limit is kept: the cursor stops at the last entry at or below
        /// the key made last.
        /// </summary>
        public static bool TrySetIndexRange(JET_SESID sesid, JET_TABLEID tableid, SetIndexRangeGrbit grbit)
        {
            // The grbit is ignored here, so RangeRemove or a range without RangeUpperLimit or
            // RangeInclusive still sets the same inclusive upper limit, unlike ESENT, which
            // honours each of these flags.
            return tableid.Cursor.SetUpperRange();
        }

        public static bool TryMoveFirst(JET_SESID sesid, JET_TABLEID tableid)
        {
            return tableid.Cursor.Move(true);
        }

        public static bool TryMoveNext(JET_SESID sesid, JET_TABLEID tableid)
        {
            return tableid.Cursor.Move(false);
        }

        public static string RetrieveColumnAsString(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            return (string)tableid.Cursor.Retrieve(columnid);
        }

        public static string RetrieveColumnAsString(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, Encoding encoding)
        {
            return (string)tableid.Cursor.Retrieve(columnid);
        }

        public static int? RetrieveColumnAsInt32(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            return (int?)tableid.Cursor.Retrieve(columnid);
        }

        public static long? RetrieveColumnAsInt64(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            return (long?)tableid.Cursor.Retrieve(columnid);
        }

        public static DateTime? RetrieveColumnAsDateTime(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            return (DateTime?)tableid.Cursor.Retrieve(columnid);
        }

        public static bool? RetrieveColumnAsBoolean(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid)
        {
            return (bool?)tableid.Cursor.Retrieve(columnid);
        }

        public static void SetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, string data, Encoding encoding)
        {
            tableid.Cursor.SetColumn(columnid, data);
        }

        public static void SetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, int data)
        {
            tableid.Cursor.SetColumn(columnid, data);
        }

        public static void SetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, long data)
        {
            tableid.Cursor.SetColumn(columnid, data);
        }

        public static void SetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, DateTime data)
        {
            tableid.Cursor.SetColumn(columnid, data);
        }

        public static void SetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, bool data)
        {
            tableid.Cursor.SetColumn(columnid, data);
        }

        public static void JetDelete(JET_SESID sesid, JET_TABLEID tableid)
        {
            tableid.Cursor.Delete();
        }

        private static Transaction TakeTransaction(JET_SESID sesid)
        {
            var transaction = sesid.Data.Transaction;
            if (transaction == null)
            {
                throw new Esent.EsentException("Session is not in a transaction");
            }
            sesid.Data.Transaction = null;
            return transaction;
        }
    }
}

/*
 * Keeps the program's local database in one ESENT file. The constructor creates or attaches the
 * file and caches each table's column ids, and CreateInstance publishes the single object that
 * Instance hands out. Callers open a DBConnection, which holds its own session and optional
 * transaction, pass it to the item and store methods, and end it with EndConnection. Every read
 * and write opens the table it needs, seeks through a named index, and converts between columns
 * and name-keyed dictionaries through ReadRow, ItemValues, StoreValues and SetValue, so the column
 * lists and those dictionaries must use the same names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Bravaza.Common;
using Bravaza.Model.Filesystem;
using log4net;
using Microsoft.Isam.Esent;
using Microsoft.Isam.Esent.Interop;
using EsentInstance = Microsoft.Isam.Esent.Interop.Instance;

namespace Bravaza.Model.Database
{
    /// <summary>
    /// The local database on ESENT, one file in the database folder. Every connection is its own
    /// session; the items and stores tables are kept here, the key pairs and secrets by
    /// StoreKeyPairs. The pending-commit marks are kept in memory only.
    /// </summary>
    public class LocalDB : ILocalDB
    {
        /// <summary>
        /// CreateInstance joins this name to the database folder.
        /// </summary>
        private const string DatabaseFileName = "bravaza.edb";
        private const string ItemsTableName = "items";
        private const string StoresTableName = "stores";
        /// <summary>
        /// The primary index of both the items and the stores table has this name, so a Seek on it
        /// finds a row by its guid text in either table.
        /// </summary>
        private const string PrimaryKeyIndexName = "pk_ix";
        /// <summary>
        /// The secondary indexes below exist only on the items table; each is paired with its
        /// column in the constructor's CreateTable call.
        /// </summary>
        private const string PathIndexName = "path_ix";
        private const string EncryptedPathIndexName = "encryptedpath_ix";
        private const string NativeIdIndexName = "nativeid_ix";
        private const string ParentIndexName = "parent_ix";

        /// <summary>
        /// How many items one GetItems call returns at the most.
        /// </summary>
        private const int BatchSize = 100;

        /// <summary>
        /// Column names and ESENT types of the items table. ReadRow walks this list to build a row
        /// dictionary, so a column added here appears in every row read. Text is kept as Unicode
        /// LongText and 64-bit numbers as Currency.
        /// </summary>
        private static readonly Dictionary<string, JET_coltyp> ItemColumns = new Dictionary<string, JET_coltyp>
        {
            { "guid", JET_coltyp.LongText },
            { "parentguid", JET_coltyp.LongText },
            { "storeguid", JET_coltyp.LongText },
            { "type", JET_coltyp.LongText },
            { "name", JET_coltyp.LongText },
            { "path", JET_coltyp.LongText },
            { "fullrelativepath", JET_coltyp.LongText },
            { "encryptedname", JET_coltyp.LongText },
            { "encryptedpath", JET_coltyp.LongText },
            { "encryptedfullpath", JET_coltyp.LongText },
            { "nativeid", JET_coltyp.LongText },
            { "created", JET_coltyp.DateTime },
            { "modified", JET_coltyp.DateTime },
            { "encryptedcreated", JET_coltyp.DateTime },
            { "encryptedmodified", JET_coltyp.DateTime },
            { "descriptorversion", JET_coltyp.Currency },
            { "fileversion", JET_coltyp.Currency },
            { "size", JET_coltyp.Currency },
            { "encryptedsize", JET_coltyp.Currency },
            { "checksum", JET_coltyp.LongText },
            { "syncid", JET_coltyp.LongText }
        };

        /// <summary>
        /// Column names and types of the stores table; type is the only Long column, which ReadRow
        /// reads back as a StoreType.
        /// </summary>
        private static readonly Dictionary<string, JET_coltyp> StoreColumns = new Dictionary<string, JET_coltyp>
        {
            { "storeguid", JET_coltyp.LongText },
            { "deleted", JET_coltyp.Bit },
            { "type", JET_coltyp.Long },
            { "ownerguid", JET_coltyp.LongText },
            { "contentpath", JET_coltyp.LongText },
            { "version", JET_coltyp.Currency }
        };

        private static ILog logger;
        private static LocalDB _localDB;

        /// <summary>
        /// One ESENT instance for the object's whole life; the setup session and every connection's
        /// session are opened on it.
        /// </summary>
        private readonly EsentInstance _esent;
        private readonly FileInfo _dbFile;
        private readonly StoreKeyPairs _storeKeyPairs;
        /// <summary>
        /// Column ids by name, read once after the tables exist and reused by every later read and
        /// write.
        /// </summary>
        private readonly IDictionary<string, JET_COLUMNID> _itemColumnIds;
        private readonly IDictionary<string, JET_COLUMNID> _storeColumnIds;
        /// <summary>
        /// Pending-commit marks, from path to commit guid. The comparer makes paths that differ
        /// only in case one entry, and every access is inside a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, BravazaGuid> _pendingCommits = new Dictionary<string, BravazaGuid>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Creates the database file with its tables when it does not exist yet, otherwise attaches
        /// the existing one.
        /// </summary>
        private LocalDB(FileInfo dbFile)
        {
            _dbFile = dbFile;
            _esent = new EsentInstance("Bravaza");
            _esent.Init();
            // This setup session is disposed when the constructor ends; the column ids it reads
            // belong to the tables and are used later by other sessions.
            using (var session = new Session(_esent))
            {
                JET_DBID dbid;
                // A new file gets the items, stores and key-pair tables before anything is read;
                // both branches leave dbid open for the column-id reads below.
                if (!_dbFile.Exists)
                {
                    Log.Info("Creating the local database " + _dbFile.FullName);
                    // JetCreateDatabase leaves the new database attached and open in this session,
                    // so this path needs no attach.
                    Api.JetCreateDatabase(session, _dbFile.FullName, null, out dbid, CreateDatabaseGrbit.None);
                    // The items table gets its primary index on guid plus four secondary indexes,
                    // passed as name and column pairs.
                    CreateTable(session, dbid, ItemsTableName, ItemColumns, "guid", PathIndexName, "fullrelativepath",
                                EncryptedPathIndexName, "encryptedfullpath", NativeIdIndexName, "nativeid", ParentIndexName, "parentguid");
                    CreateTable(session, dbid, StoresTableName, StoreColumns, "storeguid");
                    _storeKeyPairs = StoreKeyPairs.CreateTable(_esent, _dbFile, session, dbid);
                }
                else
                {
                    // An existing file must be attached to the instance before a session can open
                    // it.
                    Api.JetAttachDatabase(session, _dbFile.FullName, AttachDatabaseGrbit.None);
                    Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);
                    _storeKeyPairs = new StoreKeyPairs(_esent, _dbFile, session, dbid);
                }

                // Reached on both paths, so both id dictionaries are filled whenever construction
                // succeeds.
                using (var items = new Table(session, dbid, ItemsTableName, OpenTableGrbit.None))
                {
                    _itemColumnIds = Api.GetColumnDictionary(session, items);
                }
                using (var stores = new Table(session, dbid, StoresTableName, OpenTableGrbit.None))
                {
                    _storeColumnIds = Api.GetColumnDictionary(session, stores);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException until CreateInstance has run.
        /// </summary>
        public static ILocalDB Instance
        {
            get
            {
                if (_localDB == null)
                {
                    throw new ArgumentException("The local database has not been created yet");
                }
                return _localDB;
            }
        }

        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private static ILog Log { get { return logger ?? (logger = LogManager.GetLogger(typeof(LocalDB))); } }

        /// <summary>
        /// Creates or opens the database in dbDir, which must exist. The database does not need
        /// bravazaPath, the plain root: the items keep their paths relative to it.
        /// </summary>
        public static void CreateInstance(DirectoryInfo dbDir, DirectoryInfo bravazaPath)
        {
            // Each call builds a new LocalDB on dbDir joined with bravaza.edb and replaces the
            // object Instance returns.
            _localDB = new LocalDB(new FileInfo(Path.Combine(dbDir.FullName, DatabaseFileName)));
        }

        #region Connections and transactions

        public bool CreateConnection(out DBConnection connection, bool withTransaction = false)
        {
            // Set first so the out value is null on every failure path.
            connection = null;
            Session session = null;
            try
            {
                // Each connection gets its own session, so separate connections share no
                // transaction or cursor.
                session = new Session(_esent);
                JET_DBID dbid;
                Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);
                if (withTransaction)
                {
                    // Begun right after opening, so every write through this connection falls
                    // under it until CommitTransaction or EndConnection.
                    Api.JetBeginTransaction(session);
                }
                connection = new DBConnection(session, dbid, withTransaction);
                return true;
            }
            catch (EsentException e)
            {
                Log.Error("Unable to open a connection to " + _dbFile.FullName, e);
                // Only ESENT errors turn into false; any other exception reaches the caller.
                if (session != null)
                {
                    session.Dispose();
                }
                return false;
            }
        }

        public void EndConnection(DBConnection connection)
        {
            if (connection == null || connection.Ended)
            {
                return;
            }
            // Marked ended before the rollback and dispose, so a second call for the same
            // connection returns at once.
            connection.Ended = true;
            if (connection.InTransaction)
            {
                // Cleared before rolling back so the flag matches the session's state.
                connection.InTransaction = false;
                Api.JetRollback(connection.Session, RollbackTransactionGrbit.None);
            }
            connection.Session.Dispose();
        }

        public void CommitTransaction(DBConnection connection)
        {
            // The connection must not be null here, unlike in EndConnection. Clearing
            // InTransaction is what stops a later EndConnection from rolling the committed work
            // back.
            if (connection.InTransaction)
            {
                connection.InTransaction = false;
                Api.JetCommitTransaction(connection.Session, CommitTransactionGrbit.None);
            }
        }

        public bool IsInTransaction(string relativePath)
        {
            // The dictionary's comparer ignores case, so "Docs\a.txt" and "docs\A.TXT" share one
            // mark.
            lock (_pendingCommits)
            {
                return _pendingCommits.ContainsKey(relativePath);
            }
        }

        public void PendingCommit(string relativePath, BravazaGuid commitGuid)
        {
            lock (_pendingCommits)
            {
                // A second PendingCommit on a path replaces its guid: after marks with g1 and then
                // g2, FinishedCommit with g1 leaves the mark and only g2 clears it.
                _pendingCommits[relativePath] = commitGuid;
            }
        }

        public void FinishedCommit(string relativePath, BravazaGuid commitGuid)
        {
            lock (_pendingCommits)
            {
                BravazaGuid pending;
                if (_pendingCommits.TryGetValue(relativePath, out pending) && pending.Equals(commitGuid))
                {
                    _pendingCommits.Remove(relativePath);
                }
            }
        }

        #endregion

        #region Items

        public IFilesystemObject GetItem(DBConnection connection, BravazaGuid guid)
        {
            // A null guid returns null before any table is opened; otherwise the guid's text is
            // sought on the primary index.
            return guid == null ? null : FindItem(connection, PrimaryKeyIndexName, guid.ToString());
        }

        public IFilesystemObject GetItem(DBConnection connection, string fullRelativePath)
        {
            // Seeks the fullrelativepath column through its secondary index; the first matching
            // row is returned.
            return FindItem(connection, PathIndexName, fullRelativePath);
        }

        public IFilesystemObject GetItem(DBConnection connection, FileIdentity nativeId)
        {
            // The native id is matched by its text, the same form SetValue wrote.
            return FindItem(connection, NativeIdIndexName, nativeId.ToString());
        }

        public IFilesystemObject GetItemByEncryptedPath(DBConnection connection, string encryptedRelativePath)
        {
            // The key must equal encryptedfullpath, which ItemValues builds from EncryptedPath and
            // EncryptedName.
            return FindItem(connection, EncryptedPathIndexName, encryptedRelativePath);
        }

        public void AddItem(DBConnection connection, IFilesystemObject item)
        {
            // PutRow inserts when no row has this guid and replaces columns otherwise, so AddItem
            // and UpdateItem act alike on an existing guid. Neither writes syncid, so a replaced
            // row keeps its scan stamp and a new row has none.
            PutRow(connection, ItemsTableName, _itemColumnIds, ItemValues(item), item.Guid.ToString());
        }

        public void UpdateItem(DBConnection connection, IFilesystemObject item)
        {
            PutRow(connection, ItemsTableName, _itemColumnIds, ItemValues(item), item.Guid.ToString());
        }

        /// <summary>
        /// The callers differ in what path means (the old relative path, or the new absolute one),
        /// so the old paths are read from the item's row and the new ones from the item.
        /// </summary>
        public void RenameItem(DBConnection connection, IFilesystemObject item, string path)
        {
            // The whole subtree is read before anything is written, so the old paths come from the
            // stored rows and the loop never sees a row it already changed.
            var subtree = Subtree(connection, item.Guid);
            if (subtree.Count == 0)
            {
                // An item with no row is left alone; nothing is inserted.
                return;
            }
            var newValues = ItemValues(item);
            // Read from the stored row before PutRow overwrites it with the item's new values.
            var oldPath = (string)subtree[0]["fullrelativepath"];
            var oldEncryptedPath = (string)subtree[0]["encryptedfullpath"];
            PutRow(connection, ItemsTableName, _itemColumnIds, newValues, item.Guid.ToString());
            foreach (var row in subtree.Skip(1))
            {
                // Each descendant's plain columns move against the root's old fullrelativepath and
                // its encrypted columns against the old encryptedfullpath, both through MovePath.
                row["path"] = MovePath((string)row["path"], oldPath, (string)newValues["fullrelativepath"]);
                row["fullrelativepath"] = MovePath((string)row["fullrelativepath"], oldPath, (string)newValues["fullrelativepath"]);
                row["encryptedpath"] = MovePath((string)row["encryptedpath"], oldEncryptedPath, (string)newValues["encryptedfullpath"]);
                row["encryptedfullpath"] = MovePath((string)row["encryptedfullpath"], oldEncryptedPath, (string)newValues["encryptedfullpath"]);
                // Each descendant row goes back with every column it was read with, syncid
                // included, keyed by its own guid.
                PutRow(connection, ItemsTableName, _itemColumnIds, row, row["guid"].ToString());
            }
        }

        public IList<IFilesystemObject> DeleteItem(DBConnection connection, IFilesystemObject item)
        {
            // The passed item heads the result even when it has no row; then the subtree is empty
            // and nothing is deleted.
            var deleted = new List<IFilesystemObject> { item };
            var subtree = Subtree(connection, item.Guid);
            // The subtree was collected beforehand, so deleting rows here does not disturb the
            // parent-index walk that found them.
            using (var table = new Table(connection.Session, connection.DbId, ItemsTableName, OpenTableGrbit.None))
            {
                foreach (var row in subtree)
                {
                    if (Seek(connection.Session, table, PrimaryKeyIndexName, row["guid"].ToString()))
                    {
                        Api.JetDelete(connection.Session, table);
                    }
                }
            }
            // Descendants are rebuilt from the rows read before the delete, in Subtree's
            // breadth-first order.
            deleted.AddRange(subtree.Skip(1).Select(row => FilesystemObject.FromRow(row)));
            return deleted;
        }

        public void SetItemExisting(DBConnection connection, BravazaGuid guid, BravazaGuid syncId)
        {
            using (var table = new Table(connection.Session, connection.DbId, ItemsTableName, OpenTableGrbit.None))
            {
                // An unknown guid does nothing. Only the syncid column is replaced; every other
                // column keeps its value.
                if (Seek(connection.Session, table, PrimaryKeyIndexName, guid.ToString()))
                {
                    using (var update = new Update(connection.Session, table, JET_prep.Replace))
                    {
                        // Stored as the guid's text so GetItems can compare it with
                        // syncId.ToString().
                        Api.SetColumn(connection.Session, table, _itemColumnIds["syncid"], syncId.ToString(), Encoding.Unicode);
                        update.Save();
                    }
                }
            }
        }

        public Cursor StartGetItems(DBConnection connection)
        {
            // The table opened here belongs to the cursor and stays open until EndGetItems
            // disposes it; no index is chosen, so rows come in primary-index order.
            return new Cursor(connection, new Table(connection.Session, connection.DbId, ItemsTableName, OpenTableGrbit.None));
        }

        public IList<IFilesystemObject> GetItems(Cursor cursor, BravazaGuid syncId)
        {
            var session = cursor.Connection.Session;
            var items = new List<IFilesystemObject>();
            // Rows stamped with syncId are skipped without counting toward the batch, so one call
            // may pass over more than BatchSize rows to fill it.
            while (items.Count < BatchSize)
            {
                // A scan's first move goes to the first row and every later one to the next;
                // Started is set even on an empty table, so a later call tries MoveNext.
                var moved = cursor.Started ? Api.TryMoveNext(session, cursor.Table) : Api.TryMoveFirst(session, cursor.Table);
                cursor.Started = true;
                // Past the last row the partial batch is returned; an empty list tells the caller
                // the scan is done.
                if (!moved)
                {
                    break;
                }
                // An exact text comparison with the stored stamp; a row never stamped holds null
                // and is always returned.
                if (!syncId.ToString().Equals(Api.RetrieveColumnAsString(session, cursor.Table, _itemColumnIds["syncid"], Encoding.Unicode)))
                {
                    items.Add(FilesystemObject.FromRow(ReadRow(session, cursor.Table, ItemColumns, _itemColumnIds)));
                }
            }
            return items;
        }

        public void EndGetItems(Cursor cursor)
        {
            if (cursor != null)
            {
                // Only the cursor's table is closed; its connection stays open for the caller to
                // end.
                cursor.Table.Dispose();
            }
        }

        #endregion

        #region Stores

        public IStore GetStore(DBConnection connection, BravazaGuid storeGuid)
        {
            using (var table = new Table(connection.Session, connection.DbId, StoresTableName, OpenTableGrbit.None))
            {
                // Not cached gives null; a row marked deleted is still returned, with its deleted
                // flag read back.
                if (!Seek(connection.Session, table, PrimaryKeyIndexName, storeGuid.ToString()))
                {
                    return null;
                }
                return ReadStore(connection, table);
            }
        }

        public bool AddOrUpdateStore(DBConnection connection, IStore store)
        {
            try
            {
                // The store row is upserted first, then the key pairs are written on this
                // connection's session.
                PutRow(connection, StoresTableName, _storeColumnIds, StoreValues(store), store.StoreGuid.ToString());
                if (store.KeyPairs != null && store.Secrets != null)
                {
                    // Indices run up to the shorter list: three key pairs with two secrets write
                    // only indices 0 and 1.
                    for (int i = 0; i < store.KeyPairs.Count && i < store.Secrets.Count; i++)
                    {
                        _storeKeyPairs.AddOrUpdateKeyPair(store, i, store.Secrets[i], connection.Session);
                    }
                }
                return true;
            }
            catch (EsentException e)
            {
                // Only ESENT errors become false; anything written before the failure is not
                // undone here.
                Log.Error("Unable to write store " + store.StoreGuid, e);
                return false;
            }
        }

        public bool DeleteStore(DBConnection connection, IStore store, bool markDeleted)
        {
            try
            {
                if (markDeleted)
                {
                    // The row is rewritten from the store with deleted forced to true, and its key
                    // pairs stay in place.
                    var values = StoreValues(store);
                    values["deleted"] = true;
                    PutRow(connection, StoresTableName, _storeColumnIds, values, store.StoreGuid.ToString());
                    return true;
                }
                // A store with no row is not an error: the row delete is skipped and the key pairs
                // are still removed when KeyPairs is set.
                using (var table = new Table(connection.Session, connection.DbId, StoresTableName, OpenTableGrbit.None))
                {
                    if (Seek(connection.Session, table, PrimaryKeyIndexName, store.StoreGuid.ToString()))
                    {
                        Api.JetDelete(connection.Session, table);
                    }
                }
                if (store.KeyPairs != null)
                {
                    _storeKeyPairs.DeleteKeyPairs(store, connection.Session);
                }
                return true;
            }
            catch (EsentException e)
            {
                Log.Error("Unable to delete store " + store.StoreGuid, e);
                return false;
            }
        }

        public bool DeleteStore(DBConnection connection, BravazaGuid storeGuid, bool markDeleted)
        {
            var store = GetStore(connection, storeGuid);
            // A guid that is not cached short-circuits to true without any write.
            return store == null || DeleteStore(connection, store, markDeleted);
        }

        public IEnumerable<IStore> GetCurrentActiveStores(DBConnection connection)
        {
            var stores = new List<IStore>();
            using (var table = new Table(connection.Session, connection.DbId, StoresTableName, OpenTableGrbit.None))
            {
                if (Api.TryMoveFirst(connection.Session, table))
                {
                    do
                    {
                        // Comparing with true also keeps rows whose deleted column is empty.
                        if (Api.RetrieveColumnAsBoolean(connection.Session, table, _storeColumnIds["deleted"]) != true)
                        {
                            stores.Add(ReadStore(connection, table));
                        }
                    } while (Api.TryMoveNext(connection.Session, table));
                }
            }
            return stores;
        }

        #endregion

        #region Rows

        private static void CreateTable(Session session, JET_DBID dbid, string name, Dictionary<string, JET_coltyp> columns, string primaryKey, params string[] indexes)
        {
            JET_TABLEID tableid;
            // Created with no initial pages and a density of 100.
            Api.JetCreateTable(session, dbid, name, 0, 100, out tableid);
            foreach (var column in columns)
            {
                JET_COLUMNID columnid;
                // Text columns get the Unicode code page, matching the Encoding.Unicode used by
                // SetValue, Seek and ReadRow; other types take none.
                Api.JetAddColumn(session, tableid, column.Key, new JET_COLUMNDEF { coltyp = column.Value, cp = column.Value == JET_coltyp.LongText ? JET_CP.Unicode : JET_CP.None }, null, 0, out columnid);
            }
            // indexes holds pairs of index name and column.
            var creates = new List<JET_INDEXCREATE> { IndexCreate(PrimaryKeyIndexName, primaryKey, CreateIndexGrbit.IndexPrimary) };
            // indexes must hold an even count; for the items table i = 0, 2, 4, 6 gives the path,
            // encrypted path, native id and parent indexes.
            for (int i = 0; i < indexes.Length; i += 2)
            {
                creates.Add(IndexCreate(indexes[i], indexes[i + 1], CreateIndexGrbit.None));
            }
            // All indexes are built in one call and the table is closed; later calls reopen it by
            // name.
            Api.JetCreateIndex2(session, tableid, creates.ToArray(), creates.Count);
            Api.JetCloseTable(session, tableid);
        }

        private static JET_INDEXCREATE IndexCreate(string name, string column, CreateIndexGrbit grbit)
        {
            // ESENT's key form: '+' for ascending order on the column, ended by two null
            // characters. For "guid" the key is "+guid\0\0", seven characters, which is what cbKey
            // receives.
            var key = "+" + column + "\0\0";
            return new JET_INDEXCREATE { szIndexName = name, szKey = key, cbKey = key.Length, grbit = grbit, ulDensity = 100 };
        }

        private static bool Seek(Session session, Table table, string index, string key)
        {
            // Leaves the table on this index, so a following TryMoveNext walks in this index's
            // order, which Subtree relies on.
            Api.JetSetCurrentIndex(session, table, index);
            Api.MakeKey(session, table, key, Encoding.Unicode, MakeKeyGrbit.NewKey);
            // Only an exact match counts; on false there is no current row to read.
            return Api.TrySeek(session, table, SeekGrbit.SeekEQ);
        }

        private IFilesystemObject FindItem(DBConnection connection, string index, string key)
        {
            using (var table = new Table(connection.Session, connection.DbId, ItemsTableName, OpenTableGrbit.None))
            {
                // Reads the whole row into a dictionary and lets FilesystemObject.FromRow build
                // the item; null when nothing matches.
                return Seek(connection.Session, table, index, key) ? FilesystemObject.FromRow(ReadRow(connection.Session, table, ItemColumns, _itemColumnIds)) : null;
            }
        }

        /// <summary>
        /// The rows of the item and of everything below it, the item first.
        /// </summary>
        private List<Dictionary<string, object>> Subtree(DBConnection connection, BravazaGuid guid)
        {
            // Filled breadth first: rows grows while the loop runs, and each row is visited once
            // to append its children. For folder F with subfolder G holding file h, the list
            // becomes F, G, h.
            var rows = new List<Dictionary<string, object>>();
            using (var table = new Table(connection.Session, connection.DbId, ItemsTableName, OpenTableGrbit.None))
            {
                if (Seek(connection.Session, table, PrimaryKeyIndexName, guid.ToString()))
                {
                    rows.Add(ReadRow(connection.Session, table, ItemColumns, _itemColumnIds));
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    var parent = rows[i]["guid"].ToString();
                    // The seek on the parent index lands on the first child; TryMoveNext then goes
                    // through the rest in index order.
                    if (Seek(connection.Session, table, ParentIndexName, parent))
                    {
                        do
                        {
                            // The first row with another parent ends this parent's children.
                            if (!parent.Equals(Api.RetrieveColumnAsString(connection.Session, table, _itemColumnIds["parentguid"], Encoding.Unicode), StringComparison.OrdinalIgnoreCase))
                            {
                                break;
                            }
                            rows.Add(ReadRow(connection.Session, table, ItemColumns, _itemColumnIds));
                        } while (Api.TryMoveNext(connection.Session, table));
                    }
                }
            }
            return rows;
        }

        private IStore ReadStore(DBConnection connection, Table table)
        {
            var values = ReadRow(connection.Session, table, StoreColumns, _storeColumnIds);
            // ReadRow has already turned the guid columns into BravazaGuid values and type into a
            // StoreType.
            var storeGuid = (BravazaGuid)values["storeguid"];
            var keyPairs = _storeKeyPairs.GetAllForStore(storeGuid, connection.Session).ToList();
            // One secret per key-pair index, read in the same 0-based order as the key pairs.
            var secrets = Enumerable.Range(0, keyPairs.Count).Select(i => _storeKeyPairs.GetSecret(storeGuid, i, connection.Session)).ToList();
            return new Store(storeGuid, keyPairs.Count - 1, (bool)values["deleted"], (StoreType)values["type"], (BravazaGuid)values["ownerguid"], (string)values["contentpath"])
            {
                KeyPairs = keyPairs, Secrets = secrets, Version = (long)values["version"]
            };
        }

        private void PutRow(DBConnection connection, string tableName, IDictionary<string, JET_COLUMNID> columnIds, IDictionary<string, object> values, string key)
        {
            using (var table = new Table(connection.Session, connection.DbId, tableName, OpenTableGrbit.None))
            {
                // An upsert on the primary index: Replace for an existing key, Insert otherwise.
                // Every key in values must name a column in columnIds.
                var prep = Seek(connection.Session, table, PrimaryKeyIndexName, key) ? JET_prep.Replace : JET_prep.Insert;
                using (var update = new Update(connection.Session, table, prep))
                {
                    foreach (var value in values)
                    {
                        SetValue(connection.Session, table, columnIds[value.Key], value.Value);
                    }
                    // Nothing is written until Save; disposing the Update without it cancels the
                    // change.
                    update.Save();
                }
            }
        }

        private static void SetValue(Session session, Table table, JET_COLUMNID columnid, object value)
        {
            // A boxed long? holding a value arrives as long; a null one arrives as null and falls
            // to the last branch, which empties the column.
            if (value is long)
            {
                Api.SetColumn(session, table, columnid, (long)value);
            }
            else if (value is DateTime)
            {
                Api.SetColumn(session, table, columnid, (DateTime)value);
            }
            else if (value is bool)
            {
                Api.SetColumn(session, table, columnid, (bool)value);
            }
            else if (value is int)
            {
                Api.SetColumn(session, table, columnid, (int)value);
            }
            else
            {
                // Guids and native ids are kept as their text.
                Api.SetColumn(session, table, columnid, value == null ? null : value.ToString(), Encoding.Unicode);
            }
        }

        private static Dictionary<string, object> ReadRow(Session session, Table table, Dictionary<string, JET_coltyp> columns, IDictionary<string, JET_COLUMNID> columnIds)
        {
            var values = new Dictionary<string, object>();
            foreach (var column in columns)
            {
                var columnid = columnIds[column.Key];
                switch (column.Value)
                {
                    case JET_coltyp.Currency:
                        // Currency, DateTime and Bit columns read back as nullable values, so an
                        // empty column yields null.
                        values[column.Key] = Api.RetrieveColumnAsInt64(session, table, columnid);
                        break;
                    case JET_coltyp.DateTime:
                        values[column.Key] = Api.RetrieveColumnAsDateTime(session, table, columnid);
                        break;
                    case JET_coltyp.Bit:
                        values[column.Key] = Api.RetrieveColumnAsBoolean(session, table, columnid);
                        break;
                    case JET_coltyp.Long:
                        // The store's type is the only Long column.
                        values[column.Key] = (StoreType?)Api.RetrieveColumnAsInt32(session, table, columnid);
                        break;
                    default:
                        var text = Api.RetrieveColumnAsString(session, table, columnid, Encoding.Unicode);
                        // Every text column whose name ends in guid (guid, parentguid, storeguid,
                        // ownerguid) becomes a BravazaGuid; syncid does not match and stays text.
                        if (text != null && column.Key.EndsWith("guid"))
                        {
                            values[column.Key] = new BravazaGuid(text);
                        }
                        else if (text != null && column.Key == "nativeid")
                        {
                            // The native id's text is turned back into a FileIdentity, the reverse
                            // of SetValue's ToString.
                            values[column.Key] = new FileIdentity(text);
                        }
                        else
                        {
                            // An empty column stays null in the row.
                            values[column.Key] = text;
                        }
                        break;
                }
            }
            return values;
        }

        private static Dictionary<string, object> ItemValues(IFilesystemObject item)
        {
            // Items that are not IFileItem get null in the file-only columns. encryptedfullpath is
            // derived: EncryptedPath "ab\cd" with EncryptedName "ef" gives "ab\cd\ef", and a null
            // name gives null.
            var file = item as IFileItem;
            return new Dictionary<string, object>
            {
                { "guid", item.Guid },
                { "parentguid", item.ParentGuid },
                { "storeguid", item.StoreGuid },
                { "type", item.Type },
                { "name", item.InternalName },
                { "path", item.Path },
                { "fullrelativepath", item.FullRelativePath },
                { "encryptedname", item.EncryptedName },
                { "encryptedpath", item.EncryptedPath },
                { "encryptedfullpath", item.EncryptedName == null ? null : Path.Combine(item.EncryptedPath ?? string.Empty, item.EncryptedName) },
                { "nativeid", item.NativeId },
                { "created", item.CreatedDateTime },
                { "modified", item.ModifiedDateTime },
                { "encryptedcreated", item.EncryptedCreated },
                { "encryptedmodified", item.EncryptedModified },
                { "descriptorversion", item.DescriptorVersion },
                { "fileversion", file == null ? (long?)null : file.FileVersion },
                { "size", file == null ? (long?)null : file.Size },
                { "encryptedsize", file == null ? (long?)null : file.EncryptedSize },
                { "checksum", file == null ? null : file.Checksum }
            };
        }

        private static Dictionary<string, object> StoreValues(IStore store)
        {
            // type is cast to int so SetValue writes it to the Long column; version goes to the
            // Currency column as a long.
            return new Dictionary<string, object>
            {
                { "storeguid", store.StoreGuid },
                { "deleted", store.Deleted },
                { "type", (int)store.Type },
                { "ownerguid", store.OwnerGuid },
                { "contentpath", store.ContentPath },
                { "version", store.Version }
            };
        }

        /// <summary>
        /// Replaces the oldPrefix that path starts with, ignoring case, by newPrefix.
        /// </summary>
        private static string MovePath(string path, string oldPrefix, string newPrefix)
        {
            // A null argument, or a path that does not start with oldPrefix, comes back unchanged.
            if (path == null || oldPrefix == null || newPrefix == null || !path.StartsWith(oldPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }
            // Keeps what follows the prefix: path "A\B\c.txt" with old "A\B" and new "A\X" gives
            // "A\X\c.txt".
            return newPrefix + path.Substring(oldPrefix.Length);
        }

        #endregion
    }
}

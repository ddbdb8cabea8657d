/*
 * Stores each store's key pairs and an encrypted secret in an ESENT table, with one row per store
 * GUID and key index. CreateTable builds the table, its five columns and a composite primary
 * index, then returns an instance whose constructor looks up the column IDs. Column IDs, the
 * instance and the database file are kept in static fields shared by every instance. Each public
 * method opens the database on the caller's session, opens the table, and positions the cursor
 * before it reads, writes or deletes. Byte arrays are written as Base64 text into Unicode
 * long-text columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Bravaza.Common;
using Microsoft.Isam.Esent.Interop;

namespace Bravaza.Model.Database
{
    public class StoreKeyPairs : ITable
    {
        private const string TableName = "storekeypairs";

        private const string StoreGuidColumnName = "storeguid";
        private const string KeyIndexColumnName = "keyindex";
        private const string PublicKeyColumnName = "publickey";
        private const string PrivateKeyColumnName = "privatekey";
        private const string EncryptedSecretColumnName = "encryptedsecret";

        private const string PrimaryKeyIndexName = "pk_ix";

        /// <summary>
        /// These are static, so constructing another instance or calling CreateTable again
        /// overwrites them for every existing instance.
        /// </summary>
        private static Instance _dbInstance;
        private static FileInfo _dbFile;

        /// <summary>
        /// Only CreateTable uses this handle, and it closes it before returning.
        /// </summary>
        private static JET_TABLEID _tableId;

        /// <summary>
        /// CreateTable fills these through JetAddColumn, and the constructor then fills them again
        /// by column name.
        /// </summary>
        private static JET_COLUMNID _storeGuidColumn;
        private static JET_COLUMNID _keyIndexColumn;
        private static JET_COLUMNID _publicKeyColumn;
        private static JET_COLUMNID _privateKeyColumn;
        private static JET_COLUMNID _encryptedSecretColumn;

        public StoreKeyPairs(Instance instance, FileInfo dbFile, Session session, JET_DBID dbid)
        {
            // GetColumnIds opens the table by name, so the table must already exist; CreateTable
            // calls this constructor only after it has created and closed the table.
            GetColumnIds(session, dbid);
            _dbInstance = instance;
            _dbFile = dbFile;
        }

        #region ITable implementation
        public static StoreKeyPairs CreateTable(Instance instance, FileInfo dbFile, Session session, JET_DBID dbid)
        {
            _dbInstance = instance;
            _dbFile = dbFile;
            // The table handle is left in _tableId so that the columns and the index can be added
            // to the new table.
            Api.JetCreateTable(session, dbid, TableName, 0, 100, out _tableId);

            // The same definition serves every text column, including the store GUID, which is
            // stored as its string form.
            var textColumn = new JET_COLUMNDEF
            {
                coltyp = JET_coltyp.LongText,
                cp = JET_CP.Unicode
            };
            var numberColumn = new JET_COLUMNDEF
            {
                coltyp = JET_coltyp.Long
            };
            Api.JetAddColumn(session, _tableId, StoreGuidColumnName, textColumn, null, 0, out _storeGuidColumn);
            Api.JetAddColumn(session, _tableId, KeyIndexColumnName, numberColumn, null, 0, out _keyIndexColumn);

            Api.JetAddColumn(session, _tableId, PublicKeyColumnName, textColumn, null, 0, out _publicKeyColumn);
            Api.JetAddColumn(session, _tableId, PrivateKeyColumnName, textColumn, null, 0, out _privateKeyColumn);

            Api.JetAddColumn(session, _tableId, EncryptedSecretColumnName, textColumn, null, 0, out _encryptedSecretColumn);

            // Each segment is a column name with '+' for ascending order, segments are separated
            // by a null, and the list ends with a double null, giving "+storeguid\0+keyindex\0\0";
            // cbKey counts those nulls because it is the string length.
            var indexDef = string.Format("{0}\0{1}\0\0", "+" + StoreGuidColumnName, "+" + KeyIndexColumnName);

            var indices = new[]
            {
                new JET_INDEXCREATE
                {
                    szKey = indexDef,
                    cbKey = indexDef.Length,
                    cbVarSegMac = 0,
                    grbit = CreateIndexGrbit.IndexPrimary, // yeah we need this to be the chief index
                    ulDensity = 100,    // values: 50 - 100. higher density, less space used, lower density, more efficient performance
                    szIndexName = PrimaryKeyIndexName
                }
            };
            // As the primary index, (storeguid, keyindex) must be unique, and AddOrUpdateKeyPair
            // relies on that when it catches a duplicate-key error.
            Api.JetCreateIndex2(session, _tableId, indices, indices.Length);
            Api.JetCloseTable(session, _tableId);

            return new StoreKeyPairs(instance, dbFile, session, dbid);
        }
        #endregion

        /// <summary>
        /// Performs an upsert: an exact seek decides between Replace and Insert. AddRow reads
        /// store.KeyPairs[keyIndex], so that index must exist in the store's list.
        /// </summary>
        public void AddOrUpdateKeyPair(IStore store, int keyIndex, byte[] encryptedSecret, Session session)
        {
            JET_DBID dbid;
            Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);

            using(var storeKeyPairsTable = new Table(session, dbid, StoreKeyPairs.TableName, OpenTableGrbit.None))
            {
                if (SeekToCurrentItem(session, storeKeyPairsTable, store.StoreGuid, keyIndex))
                {
                    AddRow(store, keyIndex, encryptedSecret, session, storeKeyPairsTable, JET_prep.Replace);
                }
                else
                {
                    // The insert can still hit an existing row, for example one written after the
                    // seek, and the unique primary index then throws a duplicate-key error.
                    try
                    {
                        AddRow(store, keyIndex, encryptedSecret, session, storeKeyPairsTable, JET_prep.Insert);
                    }
                    catch (EsentKeyDuplicateException)
                    {
                        // If this second seek also finds nothing, the method returns without
                        // writing and without rethrowing.
                        if (SeekToCurrentItem(session, storeKeyPairsTable, store.StoreGuid, keyIndex))
                        {
                            AddRow(store, keyIndex, encryptedSecret, session, storeKeyPairsTable, JET_prep.Replace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no row matches the store GUID and key index.
        /// </summary>
        public byte[] GetSecret(BravazaGuid storeGuid, int keyIndex, Session session)
        {
            JET_DBID dbid;
            Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);

            using (var storeKeyPairsTable = new Table(session, dbid, StoreKeyPairs.TableName,
                                                      OpenTableGrbit.None))
            {
                if (SeekToCurrentItem(session, storeKeyPairsTable, storeGuid, keyIndex))
                {
                    return GetSecretFromCurrentRow(session, storeKeyPairsTable);
                }
                return null;
            }
        }

        public IEnumerable<KeyPair> GetAllForStore(BravazaGuid storeGuid, Session session)
        {
            var keyPairs = new Collection<KeyPair>();

            JET_DBID dbid;
            Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);

            using (var storeKeyPairsTable = new Table(session, dbid, StoreKeyPairs.TableName, OpenTableGrbit.None))
            {
                // PartialColumnStartLimit with only the GUID segment builds a key that sorts
                // before every row for this store, whatever its key index, so SeekGE lands on the
                // store's first row or on a later store's row.
                Api.MakeKey(session, storeKeyPairsTable, storeGuid.ToString(), Encoding.Unicode,
                            MakeKeyGrbit.NewKey | MakeKeyGrbit.PartialColumnStartLimit);
                if (Api.TrySeek(session, storeKeyPairsTable, SeekGrbit.SeekGE))
                {
                    // PartialColumnEndLimit builds the matching key that sorts after every row for
                    // this GUID.
                    Api.MakeKey(session, storeKeyPairsTable, storeGuid.ToString(), Encoding.Unicode,
                                MakeKeyGrbit.NewKey | MakeKeyGrbit.PartialColumnEndLimit);
                    // Fails when the cursor already lies past the upper limit, for example when
                    // SeekGE landed on the next store's row, so the loop is skipped and nothing is
                    // added.
                    if (Api.TrySetIndexRange(session, storeKeyPairsTable,
                                             SetIndexRangeGrbit.RangeInclusive | SetIndexRangeGrbit.RangeUpperLimit))
                    {
                        // A do-while is used because the cursor already sits on the first row;
                        // TryMoveNext returns false at the end of the range. Rows come out in
                        // ascending key index order.
                        do
                        {
                            keyPairs.Add(GetFromCurrentRow(session, storeKeyPairsTable));
                        } while (Api.TryMoveNext(session, storeKeyPairsTable));
                    }
                }
            }

            // The collection is empty when the store has no rows.
            return keyPairs;
        }

        /// <summary>
        /// Deletes rows with key indexes 0 through KeyPairs.Count - 1: a count of 3 tries indexes
        /// 0, 1 and 2. Rows with higher indexes stay, and indexes with no row are skipped.
        /// </summary>
        public void DeleteKeyPairs(IStore store, Session session)
        {
            JET_DBID dbid;
            Api.JetOpenDatabase(session, _dbFile.FullName, null, out dbid, OpenDatabaseGrbit.None);

            using (var storeKeyPairsTable = new Table(session, dbid, StoreKeyPairs.TableName, OpenTableGrbit.None))
            {
                for (int i = 0; i < store.KeyPairs.Count; i++)
                {
                    if (SeekToCurrentItem(session, storeKeyPairsTable, store.StoreGuid, i))
                    {
                        Api.JetDelete(session, storeKeyPairsTable);
                    }
                }
            }
        }

        private void GetColumnIds(Session session, JET_DBID dbid)
        {
            using (var table = new Table(session, dbid, TableName, OpenTableGrbit.None))
            {
                var columnIds = Api.GetColumnDictionary(session, table);
                _storeGuidColumn = columnIds[StoreGuidColumnName];
                _keyIndexColumn = columnIds[KeyIndexColumnName];
                _publicKeyColumn = columnIds[PublicKeyColumnName];
                _privateKeyColumn = columnIds[PrivateKeyColumnName];
                _encryptedSecretColumn = columnIds[EncryptedSecretColumnName];
            }
        }

        private KeyPair GetFromCurrentRow(Session session, Table table)
        {
            var publicKey = Api.RetrieveColumnAsString(session, table, _publicKeyColumn, Encoding.Unicode);
            var encodedPrivateKey = Api.RetrieveColumnAsString(session, table, _privateKeyColumn, Encoding.Unicode);
            
            // The private key is Base64-decoded back to bytes, while the public key stays a
            // string, matching how AddRow writes them.
            return new KeyPair(publicKey, Convert.FromBase64String(encodedPrivateKey));
        }

        private byte[] GetSecretFromCurrentRow(Session session, Table table)
        {
            var encodedSecret = Api.RetrieveColumnAsString(session, table, _encryptedSecretColumn);
            // Decodes the Base64 text that AddRow wrote from the encrypted secret bytes.
            return Convert.FromBase64String(encodedSecret);
        }

        private bool SeekToCurrentItem(Session session, Table table, BravazaGuid storeGuid, int keyIndex)
        {
            // The key segments below must follow this index's column order: GUID first, then key
            // index.
            Api.JetSetCurrentIndex(session, table, PrimaryKeyIndexName); // can't hurt
            // NewKey discards any key built earlier, so the GUID becomes the first segment.
            Api.MakeKey(session, table, storeGuid.ToString(), Encoding.Unicode, MakeKeyGrbit.NewKey);
            Api.MakeKey(session, table, keyIndex, MakeKeyGrbit.None);
            // SeekEQ succeeds only on an exact match of both segments; otherwise the caller gets
            // false.
            return Api.TrySeek(session, table, SeekGrbit.SeekEQ);
        }

        private void AddRow(IStore store, int keyIndex, byte[] encryptedSecret, Session session, Table table, JET_prep operation)
        {
            // The Update prepares either an insert or a replace of the current row. If Save is
            // never reached, for example because SetColumn throws, disposing the Update cancels
            // the pending change.
            using (var update = new Update(session, table, operation))
            {
                // The key columns are written even on Replace; the values are the same as the row
                // found by the seek, so the primary key does not change.
                Api.SetColumn(session, table, _storeGuidColumn, store.StoreGuid.ToString(), Encoding.Unicode);
                Api.SetColumn(session, table, _keyIndexColumn, keyIndex);
                Api.SetColumn(session, table, _publicKeyColumn, store.KeyPairs[keyIndex].PublicKey, Encoding.Unicode);
                Api.SetColumn(session, table, _privateKeyColumn, Convert.ToBase64String(store.KeyPairs[keyIndex].PrivateKey), Encoding.Unicode);
                Api.SetColumn(session, table, _encryptedSecretColumn, Convert.ToBase64String(encryptedSecret), Encoding.Unicode);
                update.Save();
            }
        }
    }
}

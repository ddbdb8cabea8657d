// Stands in for the ESENT engine and its managed API (ManagedEsent): tables of typed rows kept
// in sorted indexes, per-session transactions with snapshot copies and row write locks, and a
// database file that logs every committed change so that the tables survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Isam.Esent.Interop
{
    internal sealed class SessionData
    {
        public Instance Instance;
        public Transaction Transaction;
    }

    internal sealed class Change
    {
        public Database Database;
        public string Table;
        public object[] OldRow;
        public object[] NewRow;
    }

    /// <summary>
    /// The tables a transaction has written are copied on the first write, so the session sees
    /// its own changes and no other session sees them before the commit.
    /// </summary>
    internal sealed class Transaction
    {
        public long Start;
        public readonly Dictionary<string, TableData> Tables = new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Change> Changes = new List<Change>();
        public readonly List<KeyValuePair<Database, string>> Locks = new List<KeyValuePair<Database, string>>();
    }

    internal sealed class Entry
    {
        public object[] Key;
        public object[] Row;
    }

    internal sealed class IndexData
    {
        public string Name;
        public int[] Columns;
        public bool Primary;
        public CreateIndexGrbit Grbit;
        public string KeyDefinition;
        public List<Entry> Entries = new List<Entry>();
    }

    internal sealed class TableData
    {
        public string Name;
        public List<KeyValuePair<string, JET_coltyp>> Columns = new List<KeyValuePair<string, JET_coltyp>>();
        public List<IndexData> Indexes = new List<IndexData>();

        public IndexData Primary
        {
            get
            {
                var primary = Indexes.FirstOrDefault(i => i.Primary);
                if (primary == null)
                {
                    // A table with no primary index throws here, whereas ESENT gives such a table
                    // an implicit sequential index in insertion order.
                    throw new Esent.EsentException("Table " + Name + " has no primary index");
                }
                return primary;
            }
        }

        public TableData Clone()
        {
            var copy = new TableData { Name = Name, Columns = new List<KeyValuePair<string, JET_coltyp>>(Columns) };
            foreach (var index in Indexes)
            {
                copy.Indexes.Add(new IndexData
                {
                    Name = index.Name, Columns = index.Columns, Primary = index.Primary,
                    Grbit = index.Grbit, KeyDefinition = index.KeyDefinition, Entries = new List<Entry>(index.Entries)
                });
            }
            return copy;
        }

        /// <summary>
        /// The key of a row in an index. Entries of an index other than the primary one also carry
        /// the primary key, so that each entry is distinct.
        /// </summary>
        public object[] KeyOf(IndexData index, object[] row)
        {
            var columns = index.Primary ? index.Columns : index.Columns.Concat(Primary.Columns);
            return columns.Select(c => c < row.Length ? row[c] : null).ToArray();
        }

        public object[] Find(object[] primaryKey)
        {
            var entries = Primary.Entries;
            var position = LowerBound(entries, primaryKey, 0, false);
            return position < entries.Count && Compare(entries[position].Key, primaryKey, 0) == 0 ? entries[position].Row : null;
        }

        public void Add(object[] row)
        {
            if (Find(KeyOf(Primary, row)) != null)
            {
                throw new EsentKeyDuplicateException();
            }
            foreach (var index in Indexes)
            {
                var key = KeyOf(index, row);
                index.Entries.Insert(LowerBound(index.Entries, key, 0, false), new Entry { Key = key, Row = row });
            }
        }

        public void Remove(object[] row)
        {
            foreach (var index in Indexes)
            {
                var position = LowerBound(index.Entries, KeyOf(index, row), 0, false);
                if (position < index.Entries.Count && index.Entries[position].Row == row)
                {
                    index.Entries.RemoveAt(position);
                }
            }
        }

        /// <summary>
        /// Text compares without case, as ESENT normalises text keys; NULL sorts first.
        /// </summary>
        public static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            var text = a as string;
            if (text != null)
            {
                return string.Compare(text, (string)b, StringComparison.OrdinalIgnoreCase);
            }
            return ((IComparable)a).CompareTo(b);
        }

        /// <summary>
        /// Compares an index entry with a made key. Segments the made key leaves out count as below
        /// every value when tail is -1 (a start limit), above every value when tail is 1 (an end
        /// limit), and as matching anything when tail is 0.
        /// </summary>
        public static int Compare(object[] entryKey, object[] segments, int tail)
        {
            for (int i = 0; i < segments.Length && i < entryKey.Length; i++)
            {
                var result = CompareValues(entryKey[i], segments[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return entryKey.Length > segments.Length ? -tail : 0;
        }

        /// <summary>
        /// The first entry above the made key (strict), or at or above it.
        /// </summary>
        public static int LowerBound(List<Entry> entries, object[] segments, int tail, bool strict)
        {
            int low = 0, high = entries.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                var result = Compare(entries[middle].Key, segments, tail);
                if (result > 0 || (!strict && result == 0))
                {
                    high = middle;
                }
                else
                {
                    low = middle + 1;
                }
            }
            return low;
        }
    }

    /// <summary>
    /// One database file. Sync guards every database, its committed tables and the row locks.
    /// </summary>
    internal sealed class Database
    {
        public static readonly object Sync = new object();
        private static long _commits;

        private const byte CreateTableRecord = 1, AddColumnRecord = 2, CreateIndexRecord = 3, PutRecord = 4, DeleteRecord = 5;

        private readonly string _path;
        private readonly Dictionary<string, TableData> _tables = new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> _rowCommits = new Dictionary<string, long>();
        private readonly Dictionary<string, Transaction> _rowLocks = new Dictionary<string, Transaction>();

        private Database(string path)
        {
            _path = path;
        }

        public static Database Create(string path)
        {
            if (File.Exists(path))
            {
                throw new Esent.EsentException("Database " + path + " already exists");
            }
            File.WriteAllBytes(path, new byte[0]);
            return new Database(path);
        }

        /// <summary>
        /// Reads the logged changes back, then writes the file again holding only the tables as
        /// they now are.
        /// </summary>
        public static Database Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new Esent.EsentException("Database " + path + " not found");
            }
            var database = new Database(path);
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    try
                    {
                        database.ReadRecord(reader);
                    }
                    catch (EndOfStreamException)
                    {
                        // A record cut short by a crash is dropped.
                        break;
                    }
                }
            }
            using (var memory = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory))
                {
                    foreach (var table in database._tables.Values)
                    {
                        WriteTable(writer, table);
                        foreach (var entry in table.Primary.Entries)
                        {
                            WritePut(writer, table.Name, entry.Row);
                        }
                    }
                }
                File.WriteAllBytes(path, memory.ToArray());
            }
            return database;
        }

        public JET_TABLEID OpenTable(SessionData session, string name)
        {
            lock (Sync)
            {
                View(session.Transaction, name, false);
            }
            return new JET_TABLEID { Cursor = new TableCursor { Session = session, Database = this, Table = name } };
        }

        public void CreateTable(string name)
        {
            lock (Sync)
            {
                if (_tables.ContainsKey(name))
                {
                    // Failures in this stub raise the general EsentException, where ManagedEsent
                    // raises specific subclasses such as EsentTableDuplicateException or
                    // EsentObjectNotFoundException.
                    throw new Esent.EsentException("Table " + name + " already exists");
                }
                _tables[name] = new TableData { Name = name };
                Append(w => { w.Write(CreateTableRecord); w.Write(name); });
            }
        }

        public int AddColumn(string table, string name, JET_coltyp type)
        {
            lock (Sync)
            {
                // Column and index changes go straight to the committed table and the file,
                // outside any transaction, so a rollback never undoes them, unlike ESENT, where
                // schema changes are transactional.
                var data = View(null, table, false);
                data.Columns.Add(new KeyValuePair<string, JET_coltyp>(name, type));
                Append(w => { w.Write(AddColumnRecord); w.Write(table); w.Write(name); w.Write((int)type); });
                return data.Columns.Count - 1;
            }
        }

        public void CreateIndex(string table, string name, string keyDefinition, CreateIndexGrbit grbit)
        {
            lock (Sync)
            {
                AddIndex(View(null, table, false), name, keyDefinition, grbit);
                Append(w => { w.Write(CreateIndexRecord); w.Write(table); w.Write(name); w.Write(keyDefinition); w.Write((int)grbit); });
            }
        }

        private static void AddIndex(TableData data, string name, string keyDefinition, CreateIndexGrbit grbit)
        {
            var columns = keyDefinition.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => data.Columns.FindIndex(k => k.Key.Equals(c.TrimStart('+'), StringComparison.OrdinalIgnoreCase)))
                .ToArray();
            if (columns.Contains(-1))
            {
                throw new Esent.EsentException("Index " + name + " names an unknown column");
            }
            // Only IndexPrimary is read from the grbit. A unique secondary index here accepts
            // duplicate keys, and a second primary index is added alongside the first. ESENT
            // rejects the first case with a key-duplicate error and the second with an
            // index-has-primary error.
            var index = new IndexData
            {
                Name = name, Columns = columns, Grbit = grbit, KeyDefinition = keyDefinition,
                Primary = (grbit & CreateIndexGrbit.IndexPrimary) != 0
            };
            var rows = data.Indexes.Count > 0 ? data.Primary.Entries.Select(e => e.Row).ToList() : new List<object[]>();
            data.Indexes.Add(index);
            foreach (var row in rows)
            {
                var key = data.KeyOf(index, row);
                index.Entries.Insert(TableData.LowerBound(index.Entries, key, 0, false), new Entry { Key = key, Row = row });
            }
        }

        /// <summary>
        /// The table as the transaction sees it: its own copy once it has written the table,
        /// otherwise the committed table. Call under Sync.
        /// </summary>
        public TableData View(Transaction transaction, string table, bool forWrite)
        {
            TableData data;
            if (transaction != null && transaction.Tables.TryGetValue(table, out data))
            {
                return data;
            }
            if (!_tables.TryGetValue(table, out data))
            {
                throw new Esent.EsentException("Table " + table + " not found");
            }
            if (transaction != null && forWrite)
            {
                data = data.Clone();
                transaction.Tables[table] = data;
            }
            return data;
        }

        /// <summary>
        /// Replaces oldRow by newRow (either may be null) in the session's transaction, or commits
        /// the change at once when the session has none.
        /// </summary>
        public void Write(SessionData session, string table, object[] oldRow, object[] newRow)
        {
            lock (Sync)
            {
                var transaction = session.Transaction ?? Begin();
                try
                {
                    var data = View(transaction, table, true);
                    foreach (var row in new[] { oldRow, newRow }.Where(r => r != null))
                    {
                        Lock(transaction, data, row);
                    }
                    if (oldRow != null)
                    {
                        data.Remove(oldRow);
                    }
                    if (newRow != null)
                    {
                        try
                        {
                            data.Add(newRow);
                        }
                        catch (EsentKeyDuplicateException)
                        {
                            if (oldRow != null)
                            {
                                data.Add(oldRow);
                            }
                            throw;
                        }
                    }
                    transaction.Changes.Add(new Change { Database = this, Table = table, OldRow = oldRow, NewRow = newRow });
                }
                catch (Exception)
                {
                    if (session.Transaction == null)
                    {
                        Rollback(transaction);
                    }
                    throw;
                }
                if (session.Transaction == null)
                {
                    Commit(transaction);
                }
            }
        }

        public static Transaction Begin()
        {
            lock (Sync)
            {
                return new Transaction { Start = _commits };
            }
        }

        /// <summary>
        /// Applies the transaction's changes to the committed tables by primary key and logs them
        /// in each database file.
        /// </summary>
        public static void Commit(Transaction transaction)
        {
            lock (Sync)
            {
                _commits++;
                foreach (var change in transaction.Changes)
                {
                    var database = change.Database;
                    var data = database._tables[change.Table];
                    foreach (var row in new[] { change.OldRow, change.NewRow }.Where(r => r != null))
                    {
                        var committed = data.Find(data.KeyOf(data.Primary, row));
                        if (committed != null)
                        {
                            data.Remove(committed);
                        }
                        database._rowCommits[LockName(data, row)] = _commits;
                    }
                    if (change.NewRow != null)
                    {
                        data.Add(change.NewRow);
                    }
                }
                foreach (var group in transaction.Changes.GroupBy(c => c.Database))
                {
                    group.Key.Append(w =>
                    {
                        foreach (var change in group)
                        {
                            var data = group.Key._tables[change.Table];
                            if (change.OldRow != null && (change.NewRow == null || TableData.Compare(data.KeyOf(data.Primary, change.OldRow), data.KeyOf(data.Primary, change.NewRow), 0) != 0))
                            {
                                w.Write(DeleteRecord);
                                w.Write(change.Table);
                                WriteRow(w, data.KeyOf(data.Primary, change.OldRow));
                            }
                            if (change.NewRow != null)
                            {
                                WritePut(w, change.Table, change.NewRow);
                            }
                        }
                    });
                }
                Rollback(transaction);
            }
        }

        /// <summary>
        /// Drops the transaction's copies and releases its row locks.
        /// </summary>
        public static void Rollback(Transaction transaction)
        {
            lock (Sync)
            {
                foreach (var held in transaction.Locks)
                {
                    Transaction holder;
                    if (held.Key._rowLocks.TryGetValue(held.Value, out holder) && holder == transaction)
                    {
                        held.Key._rowLocks.Remove(held.Value);
                    }
                }
                transaction.Tables.Clear();
                transaction.Changes.Clear();
                transaction.Locks.Clear();
            }
        }

        /// <summary>
        /// A row written by another open transaction, or committed after this one began, is a
        /// write conflict.
        /// </summary>
        private void Lock(Transaction transaction, TableData data, object[] row)
        {
            var name = LockName(data, row);
            Transaction holder;
            long commit;
            if ((_rowLocks.TryGetValue(name, out holder) && holder != transaction)
                || (_rowCommits.TryGetValue(name, out commit) && commit > transaction.Start))
            {
                throw new EsentWriteConflictException();
            }
            _rowLocks[name] = transaction;
            transaction.Locks.Add(new KeyValuePair<Database, string>(this, name));
        }

        private static string LockName(TableData data, object[] row)
        {
            return data.Name + "\u0001" + string.Join("\u0001", data.KeyOf(data.Primary, row)
                .Select(v => v is string ? ((string)v).ToUpperInvariant() : Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        private void Append(Action<BinaryWriter> write)
        {
            using (var writer = new BinaryWriter(new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.Read)))
            {
                write(writer);
            }
        }

        private static void WriteTable(BinaryWriter writer, TableData table)
        {
            writer.Write(CreateTableRecord);
            writer.Write(table.Name);
            foreach (var column in table.Columns)
            {
                writer.Write(AddColumnRecord);
                writer.Write(table.Name);
                writer.Write(column.Key);
                writer.Write((int)column.Value);
            }
            foreach (var index in table.Indexes)
            {
                writer.Write(CreateIndexRecord);
                writer.Write(table.Name);
                writer.Write(index.Name);
                writer.Write(index.KeyDefinition);
                writer.Write((int)index.Grbit);
            }
        }

        private static void WritePut(BinaryWriter writer, string table, object[] row)
        {
            writer.Write(PutRecord);
            writer.Write(table);
            WriteRow(writer, row);
        }

        private static void WriteRow(BinaryWriter writer, object[] values)
        {
            writer.Write(values.Length);
            foreach (var value in values)
            {
                // Only null, string, int, long, DateTime and bool are written. Any other value
                // fails the bool cast, while ESENT also stores column types such as binary, GUID
                // and floating point.
                if (value == null) { writer.Write((byte)0); }
                else if (value is string) { writer.Write((byte)1); writer.Write((string)value); }
                else if (value is int) { writer.Write((byte)2); writer.Write((int)value); }
                else if (value is long) { writer.Write((byte)3); writer.Write((long)value); }
                else if (value is DateTime) { writer.Write((byte)4); writer.Write(((DateTime)value).ToBinary()); }
                else { writer.Write((byte)5); writer.Write((bool)value); }
            }
        }

        private static object[] ReadRow(BinaryReader reader)
        {
            var values = new object[reader.ReadInt32()];
            for (int i = 0; i < values.Length; i++)
            {
                switch (reader.ReadByte())
                {
                    case 1: values[i] = reader.ReadString(); break;
                    case 2: values[i] = reader.ReadInt32(); break;
                    case 3: values[i] = reader.ReadInt64(); break;
                    case 4: values[i] = DateTime.FromBinary(reader.ReadInt64()); break;
                    case 5: values[i] = reader.ReadBoolean(); break;
                }
            }
            return values;
        }

        private void ReadRecord(BinaryReader reader)
        {
            var kind = reader.ReadByte();
            var table = reader.ReadString();
            switch (kind)
            {
                case CreateTableRecord:
                    _tables[table] = new TableData { Name = table };
                    break;
                case AddColumnRecord:
                    _tables[table].Columns.Add(new KeyValuePair<string, JET_coltyp>(reader.ReadString(), (JET_coltyp)reader.ReadInt32()));
                    break;
                case CreateIndexRecord:
                    AddIndex(_tables[table], reader.ReadString(), reader.ReadString(), (CreateIndexGrbit)reader.ReadInt32());
                    break;
                case PutRecord:
                    var row = ReadRow(reader);
                    var put = _tables[table];
                    var old = put.Find(put.KeyOf(put.Primary, row));
                    if (old != null)
                    {
                        put.Remove(old);
                    }
                    put.Add(row);
                    break;
                default:
                    var deleted = _tables[table];
                    var existing = deleted.Find(ReadRow(reader));
                    if (existing != null)
                    {
                        deleted.Remove(existing);
                    }
                    break;
            }
        }
    }
}

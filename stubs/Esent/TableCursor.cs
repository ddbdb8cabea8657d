// Stands in for the ESENT engine and its managed API (ManagedEsent): a cursor on one table,
// positioned by the key of its current index entry, so that it keeps its place when rows around
// it change.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Isam.Esent.Interop
{
    internal sealed class TableCursor
    {
        public SessionData Session;
        public Database Database;
        public string Table;
        public string IndexName;
        public object[] Position;
        public readonly List<object> MadeKey = new List<object>();
        public int MadeTail = -1;
        public object[] RangeKey;
        public int RangeTail;
        public object[] PreparedRow;
        public object[] PreparedFrom;

        public TableData View
        {
            get { return Database.View(Session.Transaction, Table, false); }
        }

        public List<Entry> Entries
        {
            get { return FindIndex(View, IndexName).Entries; }
        }

        /// <summary>
        /// Selects the index and places the cursor before its first entry, with no range.
        /// </summary>
        public void SetIndex(string name)
        {
            lock (Database.Sync)
            {
                FindIndex(View, name);
            }
            // By default, ESENT moves the cursor onto the first entry of the newly selected index.
            // Here the cursor has no current record until a seek or move.
            IndexName = name;
            Position = null;
            RangeKey = null;
        }

        /// <summary>
        /// The row under the cursor. Call under Database.Sync.
        /// </summary>
        public object[] CurrentRow()
        {
            if (Position != null)
            {
                var entries = Entries;
                var position = TableData.LowerBound(entries, Position, 0, false);
                if (position < entries.Count && TableData.Compare(entries[position].Key, Position, 0) == 0)
                {
                    return entries[position].Row;
                }
            }
            throw new Esent.EsentException("No current record");
        }

        public void MakeKey(object value, MakeKeyGrbit grbit)
        {
            if ((grbit & MakeKeyGrbit.NewKey) != 0)
            {
                MadeKey.Clear();
            }
            MadeKey.Add(value);
            // Only PartialColumnEndLimit makes the key an end limit. FullColumnEndLimit and the
            // start-limit flags leave it a start limit, though ESENT treats FullColumnEndLimit as
            // an end limit.
            MadeTail = (grbit & MakeKeyGrbit.PartialColumnEndLimit) != 0 ? 1 : -1;
        }

        public bool Seek(SeekGrbit grbit)
        {
            lock (Database.Sync)
            {
                var entries = Entries;
                var key = MadeKey.ToArray();
                // Only SeekEQ is checked, so SeekLT, SeekLE and SeekGT all act as SeekGE here.
                // ESENT instead positions below, at or below, or strictly above the key.
                var position = TableData.LowerBound(entries, key, MadeTail, false);
                var found = position < entries.Count
                            && ((grbit & SeekGrbit.SeekEQ) == 0 || TableData.Compare(entries[position].Key, key, 0) == 0);
                RangeKey = null;
                if (found)
                {
                    Position = entries[position].Key;
                }
                return found;
            }
        }

        public bool SetUpperRange()
        {
            lock (Database.Sync)
            {
                RangeKey = MadeKey.ToArray();
                RangeTail = MadeTail;
                if (Position == null || TableData.Compare(Position, RangeKey, RangeTail) > 0)
                {
                    RangeKey = null;
                    return false;
                }
                return true;
            }
        }

        public bool Move(bool first)
        {
            lock (Database.Sync)
            {
                var entries = Entries;
                if (first)
                {
                    RangeKey = null;
                }
                var position = first || Position == null ? 0 : TableData.LowerBound(entries, Position, 0, true);
                if (position >= entries.Count || (RangeKey != null && TableData.Compare(entries[position].Key, RangeKey, RangeTail) > 0))
                {
                    RangeKey = null;
                    return false;
                }
                Position = entries[position].Key;
                return true;
            }
        }

        public object Retrieve(JET_COLUMNID column)
        {
            lock (Database.Sync)
            {
                var row = CurrentRow();
                return column.Index < row.Length ? row[column.Index] : null;
            }
        }

        public void PrepareUpdate(JET_prep prep)
        {
            lock (Database.Sync)
            {
                PreparedFrom = prep == JET_prep.Replace ? CurrentRow() : null;
                PreparedRow = new object[View.Columns.Count];
                if (PreparedFrom != null)
                {
                    System.Array.Copy(PreparedFrom, PreparedRow, System.Math.Min(PreparedFrom.Length, PreparedRow.Length));
                }
            }
        }

        public void SetColumn(JET_COLUMNID column, object value)
        {
            if (PreparedRow == null)
            {
                throw new Esent.EsentException("Update not prepared");
            }
            PreparedRow[column.Index] = value;
        }

        /// <summary>
        /// After a replace the cursor stays on the row; after an insert it stays where it was.
        /// </summary>
        public void SaveUpdate()
        {
            if (PreparedRow == null)
            {
                throw new Esent.EsentException("Update not prepared");
            }
            var row = PreparedRow;
            PreparedRow = null;
            lock (Database.Sync)
            {
                Database.Write(Session, Table, PreparedFrom, row);
                if (PreparedFrom != null)
                {
                    Position = IndexKey(row);
                }
            }
        }

        public void Delete()
        {
            lock (Database.Sync)
            {
                Database.Write(Session, Table, CurrentRow(), null);
            }
        }

        private object[] IndexKey(object[] row)
        {
            var view = View;
            return view.KeyOf(FindIndex(view, IndexName), row);
        }

        private static IndexData FindIndex(TableData view, string name)
        {
            if (name == null)
            {
                return view.Primary;
            }
            var index = view.Indexes.FirstOrDefault(i => i.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase));
            if (index == null)
            {
                throw new Esent.EsentException("Index " + name + " not found");
            }
            return index;
        }
    }
}

// Stands in for the ESENT engine and its managed API (ManagedEsent): handles, definitions and
// option flags, with the names and values the callers use.
using System;

namespace Microsoft.Isam.Esent.Interop
{
    public struct JET_INSTANCE
    {
        internal Instance Instance;
    }

    public struct JET_SESID
    {
        internal SessionData Data;
    }

    public struct JET_DBID
    {
        internal Database Database;
    }

    public struct JET_TABLEID
    {
        internal TableCursor Cursor;
    }

    public struct JET_COLUMNID
    {
        internal int Index;
    }

    public enum JET_coltyp
    {
        Bit = 1,
        Long = 4,
        Currency = 5,
        DateTime = 8,
        LongText = 12
    }

    public enum JET_CP
    {
        None = 0,
        Unicode = 1200
    }

    public enum JET_prep
    {
        Insert = 0,
        Replace = 2
    }

    public class JET_COLUMNDEF
    {
        public JET_coltyp coltyp { get; set; }
        public JET_CP cp { get; set; }
    }

    /// <summary>
    /// szKey lists the key columns, each with a leading "+" and a trailing "\0", and ends with a
    /// second "\0".
    /// </summary>
    public class JET_INDEXCREATE
    {
        public string szIndexName;
        public string szKey;
        public int cbKey;
        public CreateIndexGrbit grbit;
        public int ulDensity;
        public int cbVarSegMac;
    }

    [Flags]
    public enum CreateIndexGrbit
    {
        None = 0,
        IndexPrimary = 0x2
    }

    [Flags]
    public enum MakeKeyGrbit
    {
        None = 0,
        NewKey = 0x1,
        PartialColumnStartLimit = 0x10,
        PartialColumnEndLimit = 0x20
    }

    [Flags]
    public enum SeekGrbit
    {
        SeekEQ = 0x1,
        SeekGE = 0x8
    }

    [Flags]
    public enum SetIndexRangeGrbit
    {
        RangeInclusive = 0x1,
        RangeUpperLimit = 0x2
    }

    [Flags]
    public enum OpenTableGrbit
    {
        None = 0
    }

    [Flags]
    public enum OpenDatabaseGrbit
    {
        None = 0
    }

    [Flags]
    public enum CreateDatabaseGrbit
    {
        None = 0
    }

    [Flags]
    public enum AttachDatabaseGrbit
    {
        None = 0
    }

    [Flags]
    public enum CommitTransactionGrbit
    {
        None = 0
    }

    [Flags]
    public enum RollbackTransactionGrbit
    {
        None = 0
    }
}

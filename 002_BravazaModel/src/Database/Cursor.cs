using Microsoft.Isam.Esent.Interop;

namespace Bravaza.Model.Database
{
    /// <summary>
    /// A scan over the items table, from LocalDB.StartGetItems to LocalDB.EndGetItems. It keeps its
    /// place when rows are deleted while it runs.
    /// </summary>
    public class Cursor
    {
        internal Cursor(DBConnection connection, Table table)
        {
            Connection = connection;
            Table = table;
        }

        public DBConnection Connection { get; private set; }

        internal Table Table { get; private set; }

        /// <summary>
        /// False until the first batch has moved the cursor onto the first row.
        /// </summary>
        internal bool Started { get; set; }
    }
}

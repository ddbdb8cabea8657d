using System;

namespace Bravaza.Model.Filesystem
{
    public delegate void ItemConflictEventHandler(object sender, ItemConflictEventArgs args);

    /// <summary>
    /// The queued event that could not be carried out, and the exception that stopped it.
    /// </summary>
    public class ItemConflictEventArgs : EventArgs
    {
        public ItemConflictEventArgs(QueuedItem item, Exception exception)
        {
            Item = item;
            Exception = exception;
        }

        public QueuedItem Item { get; private set; }

        public Exception Exception { get; private set; }
    }
}

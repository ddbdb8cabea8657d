/*
 * Two comparers over QueuedItem. The first matches items by full path and change kind, where
 * Created and Changed count as one kind. The second orders and matches items by due time, which is
 * queued time plus delay, and ignores path.
 */
using System.Collections.Generic;
using System.IO;
using Bravaza.Common;

namespace Bravaza.Model.Filesystem
{
    internal class FileSystemEventArgsComparer : IEqualityComparer<QueuedItem>
    {
        public bool Equals(QueuedItem x, QueuedItem y)
        {
            if (!x.OperationArgs.FullPath.Equals(y.OperationArgs.FullPath))
            {
                return false;
            }
            // A Created item equals a Changed item on the same path, and either equals itself. Any
            // other change type matches only the same type.
            switch (x.OperationArgs.ChangeType)
            {
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Changed:
                    return y.OperationArgs.ChangeType == WatcherChangeTypes.Created || y.OperationArgs.ChangeType == WatcherChangeTypes.Changed;
                default:
                    return x.OperationArgs.ChangeType == y.OperationArgs.ChangeType;
            }
        }

        public int GetHashCode(QueuedItem obj)
        {
            var hash = obj.OperationArgs.FullPath.GetHashCode();
            // Created and Changed both hash with Changed's value, so items that Equals groups
            // together also get the same hash code.
            switch (obj.OperationArgs.ChangeType)
            {
                case WatcherChangeTypes.Created:
                case WatcherChangeTypes.Changed:
                    return WatcherChangeTypes.Changed.GetHashCode() | hash;
                default:
                    return obj.OperationArgs.ChangeType.GetHashCode() | hash;
            }
        }
    }

    internal class DueTimeComparer : IComparer<QueuedItem>, IEqualityComparer<QueuedItem>
    {
        public bool Equals(QueuedItem x, QueuedItem y)
        {
            // Items on different paths are still equal when their due times match.
            return x.QueuedTime + x.QueuedDelay == y.QueuedTime + y.QueuedDelay;
        }

        public int GetHashCode(QueuedItem obj)
        {
            return (obj.QueuedTime + obj.QueuedDelay).GetHashCode();
        }

        /// <summary>
        /// An item queued at t+3 with a delay of 1 is due at t+4. It sorts before an item queued at
        /// t with a delay of 5, which is due at t+5.
        /// </summary>
        public int Compare(QueuedItem x, QueuedItem y)
        {
            if (x.QueuedTime + x.QueuedDelay < y.QueuedTime + y.QueuedDelay)
            {
                return -1;
            }
            if (x.QueuedTime + x.QueuedDelay > y.QueuedTime + y.QueuedDelay)
            {
                return 1;
            }
            return 0;
        }
    }
}

/*
 * Work-queue entry that pairs a filesystem object with the event that triggered it. It also holds
 * a retry count, the UTC time it was queued and an optional delay.
 */
using System;
using System.IO;

namespace Bravaza.Model.Filesystem
{
    public class QueuedItem
    {
        public QueuedItem(IFilesystemObject item, FileSystemEventArgs operationArgs, int tryCount)
        {
            Item = item;
            OperationArgs = operationArgs;
            TryCount = tryCount;
            // UTC, so comparing queue times is not affected by local time zone changes.
            QueuedTime = DateTime.UtcNow;
            QueuedDelay = TimeSpan.Zero;
        }

        /// <summary>
        /// Chains to the first constructor, which stamps QueuedTime and zeroes the delay; the given
        /// delay then replaces that zero.
        /// </summary>
        public QueuedItem(IFilesystemObject item, FileSystemEventArgs operationArgs, int tryCount, TimeSpan queuedDelay) : this(item, operationArgs, tryCount)
        {
            QueuedDelay = queuedDelay;
        }

        public IFilesystemObject Item { get; private set; }
        
        public FileSystemEventArgs OperationArgs { get; private set; }

        public int TryCount { get; set; }
        
        public DateTime QueuedTime { get; set; }
        
        public TimeSpan QueuedDelay { get; set; }
    }
}

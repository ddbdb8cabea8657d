/*
 * Holds queued filesystem change items in a blocking collection and hands them to a subscriber as
 * they arrive. Each Put adds the item and logs it. When an ItemInserted handler is attached, Put
 * then at once takes the oldest pending item back out and passes it in the event args. Without a
 * handler, items pile up and Count grows, and HasItem searches whatever is still pending.
 */
namespace Bravaza.Model.Filesystem
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using Bravaza.Common;
    using log4net;

    public class FSQueue : IQueue
    {
        private static ILog logger;

        /// <summary>
        /// The default BlockingCollection constructor uses a ConcurrentQueue, so Take returns items
        /// in the order they were added.
        /// </summary>
        private readonly BlockingCollection<QueuedItem> _queue;

        public FSQueue()
        {
            this._queue = new BlockingCollection<QueuedItem>();
        }

        public event ItemInsertedEventHandler ItemInserted;

        public int Count
        {
            get
            {
                return this._queue.Count;
            }
        }

        private static ILog Log
        {
            get
            {
                // Created on first use and cached in the static field, which all instances share.
                return logger ?? (logger = LogManager.GetLogger(typeof(FSQueue)));
            }
        }

        public void Put(QueuedItem item)
        {
            this._queue.Add(item);
            if (null != item && null != item.Item)
            {
                // Only renamed events carry an old path, so the args are cast to RenamedEventArgs.
                // If building that message throws, a bare message is logged instead and queuing
                // carries on.
                if (item.OperationArgs.ChangeType == WatcherChangeTypes.Renamed)
                {
                    try
                    {
                        Log.DebugFormat("QUEUED: {0} ({3}) renamed from {1}, count is {2}", item.Item.FullRelativePath, ((RenamedEventArgs)item.OperationArgs).OldFullPath, this._queue.Count, Path.Combine(item.Item.Path, item.Item.InternalName));
                    }
                    catch (Exception)
                    {
                        Log.DebugFormat("Queued");
                    }
                }
                else
                {
                    Log.DebugFormat("QUEUED: {0} ({3}), {1}, count is {2}", item.Item.FullRelativePath, item.OperationArgs.ChangeType, this._queue.Count, Path.Combine(item.Item.Path, item.Item.InternalName));
                }
            }

            this.OnItemInserted();
        }

        public void Put(IFilesystemObject item, FileSystemEventArgs args)
        {
            this.Put(new QueuedItem(item, args, 0));
        }

        public bool HasItem(BravazaGuid guid)
        {
            // Checks a snapshot of the queue, so items taken during the check don't disturb it.
            // Null items and items without an Item, which Put also queues, never match.
            return this._queue.ToArray().Any(item => item != null && item.Item != null && item.Item.Guid.Equals(guid));
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        private QueuedItem Take()
        {
            return this._queue.Take();
        }

        private void OnItemInserted()
        {
            // Copied to a local so that a handler removed on another thread between the check and
            // the call does not cause a null invocation.
            ItemInsertedEventHandler handler = this.ItemInserted;
            if (handler != null)
            {
                // The item passed on is the oldest pending one. It is not the one just put if
                // items were queued while no handler was attached. Take blocks if the collection
                // was emptied in the meantime.
                handler(this, new ItemInsertedArgs(this.Take()));
            }
        }
    }
}

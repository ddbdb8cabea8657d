/*
 * Holds filesystem work items for retry. Put raises an item's try count and adds it to a blocking
 * collection. A timer ticks every five seconds, takes as many items as were present at the start
 * of the tick, and raises ItemInserted for each one. A running flag stops ticks from overlapping.
 * The item being handled is tracked under a lock, so HasItem still finds it after it has left the
 * collection.
 */
using System;
using System.IO;
using log4net;
using System.Threading;
using System.Collections.Concurrent;
using Bravaza.Common;
using System.Linq;


namespace Bravaza.Model.Filesystem
{
    public class RetryQueue : IQueue, IDisposable
    {
        private static ILog logger;
        private readonly BlockingCollection<QueuedItem> _queue;
        private Timer _timer;
        /// <summary>
        /// Set under lock(this) while a tick drains the queue, so any tick that starts meanwhile
        /// returns at once.
        /// </summary>
        private bool _running;
        private readonly object _elementLock = new object();
        /// <summary>
        /// Item taken from the collection but still being handled, read by HasItem under
        /// _elementLock.
        /// </summary>
        private QueuedItem _elementInUse;

        public RetryQueue()
        {
            _queue = new BlockingCollection<QueuedItem>();
            // Callbacks run on thread-pool threads: first after 5000 ms, then every 5000 ms.
            _timer = new Timer(HandleQueue, null, 5000, 5000);
        }


        public event ItemInsertedEventHandler ItemInserted; 
        private static ILog Log {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(RetryQueue))); }
        }

        public void Put(QueuedItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Every Put adds one try, so an item re-queued again and again keeps counting up.
            item.TryCount++;
            _queue.Add(item);
            Log.InfoFormat("RETRYQUEUED: {0}, {1}, tryCount {2}. Queue has {3} items.", item.Item.FullRelativePath, item.OperationArgs.ChangeType.ToString(), item.TryCount, _queue.Count);
        }



        public void Put(IFilesystemObject item, FileSystemEventArgs args)
        {
            Put(new QueuedItem(item, args, 0));
        }


        public bool HasItem(BravazaGuid guid)
        {
            lock (_elementLock)
            {
                if (_elementInUse != null && _elementInUse.Item != null && guid.Equals(_elementInUse.Item.Guid))
                    return true;
            }

            // ToArray takes a snapshot, so the check never blocks Put or Take.
            return _queue.ToArray().Any(item => item != null && item.Item != null && item.Item.Guid.Equals(guid));
        }

        public void Dispose()
        {
          if(_timer != null)
           _timer.Dispose();

          _timer = null;
        }

        /// <summary>
        /// Blocks while the collection is empty. HandleQueue calls it no more times than the count
        /// taken at the start of the tick.
        /// </summary>
        private QueuedItem Take()
        {
            Log.Info("Take one from RetryQueue");
            return _queue.Take();
        }

        private void HandleQueue(object state)
        {
            lock (this)
            {
                if (_running)
                {
                    return;
                }
                _running = true;
            }

            try
            {
                // With no subscriber, the tick takes nothing and all items stay queued.
                var handler = ItemInserted;
                if (handler != null)
                {
                    // The count is read once, so items added during this tick wait for the next
                    // tick.
                    int itemCount = _queue.Count;
                    if (itemCount > 0)
                    {
                        Log.DebugFormat("Handle {0} items from RetryQueue", _queue.Count);
                    }
                    for (var i = 0; i < itemCount; i++)
                    {
                        QueuedItem item;
                        // Taking and publishing the item under one lock stops HasItem from missing
                        // it in between.
                        lock (_elementLock)
                        {
                            _elementInUse = Take();
                            item = _elementInUse;
                        }
                        handler(this, new ItemInsertedArgs(item));
                    }
                }
            }
            finally
            {
                // Runs even when a handler throws, so later ticks can still run. Items not yet
                // taken stay queued.
                lock (_elementLock)
                { 
                    _elementInUse = null;
                }
                _running = false;
            }
        }
    }
}

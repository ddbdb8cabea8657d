using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Synchronization;
using Bravaza.Services;
using log4net;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Filesystem operations, watched and synchronized with database. Runs async as a background worker thread.
    /// </summary>
    public abstract class WatchedFilesystem : IFilesystem
    {
        private const int WaitForCommitDelay = 200; // ms
        private static ILog logger;

        //data elements
        private readonly BlockingCollection<QueuedItem> _eventQueue = new BlockingCollection<QueuedItem>();
        private readonly DirectoryInfo _rootFolder;
        private readonly IFilesystemScanner _scanner;
        private readonly ILocalDB _db;
        private readonly IShareFactory _shareFactory;
        private CancellationTokenSource _listen = new CancellationTokenSource();

        #region Properties

        public AutoResetEvent InitDone { get; private set; }

        /// <summary>
        /// Background worker for file system scanning.
        /// </summary>
        protected IQueue Queue { get; private set; }

        protected IShareFactory ShareFactory
        {
            get { return _shareFactory; }
        }

        protected ILocalDB DB
        {
            get { return _db; }
        }

        protected DirectoryInfo RootFolder
        {
            get { return _rootFolder; }
        }

        private static ILog Log
        {
            // The logger is created lazily on first use.
            get { return logger ?? (logger = LogManager.GetLogger(typeof (WatchedFilesystem))); }
        }

        private FileSystemWatcher Watcher { get; set; }

        #endregion

        #region Constructors and Destructors

        protected WatchedFilesystem(DirectoryInfo rootFolder, ILocalDB db, IQueue queue, bool encrypted, IShareFactory shareFactory, IFileCryptFactory fileCryptFactory)
        {
            if (rootFolder == null)
            {
                throw new ArgumentNullException("rootFolder");
            }

            if (db == null)
            {
                throw new ArgumentNullException("db");
            }
            _rootFolder = rootFolder;
            _db = db;
            _shareFactory = shareFactory;
            Queue = queue;
            if(encrypted)
            {
				_scanner = new EncryptedFilesystemScanner(_rootFolder, _db, fileCryptFactory);
            }
            else
            {
				_scanner = new PlainFilesystemScanner(_rootFolder, db);
            }
            // Changes found by the startup scan are queued in depth order before the watcher is
            // created. Events from the watcher start only after StartWatching.
            var changes = _scanner.Changes();
            var sortedChanges = changes.OrderBy(Depth).ToArray();
            foreach (var i in sortedChanges)
			{
				Log.DebugFormat("Sorted: {0}", i.FullPath);
			}
            
            InitDone = new AutoResetEvent(false);
            
            foreach (var e in sortedChanges)
			{
				PriorityQueueEvent(this, e);
			}
            // With nothing to process, InitDone is set here, because the listener would never
            // reach OnQueueEmpty.
            if (sortedChanges.Length == 0)
            {
                InitDone.Set();
            }
            Watcher = new FileSystemWatcher(_rootFolder.FullName)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                Filter = "*",
                IncludeSubdirectories = true,
                InternalBufferSize = 64*1024
            };

            Watcher.Created += EventReceiver;
            Watcher.Changed += EventReceiver;
            Watcher.Deleted += EventReceiver;
            Watcher.Renamed += EventReceiver;
        }

        #endregion

        #region Abstract and Virtual Methods

        protected abstract IFilesystemObject LookUpItem(FileSystemEventArgs e);

        protected abstract void HandleEvent(IFilesystemObject item, FileSystemEventArgs e);

		protected abstract bool ReceiveCreateEvent(IFilesystemObject item);

        #endregion

        #region Events

        /// <summary>
        /// Report progress to anyone who cares to listen.
        /// </summary>
        public event JobStartingEventHandler Starting;

        public event ProgressChangedEventHandler Progress;

        public event RunWorkerCompletedEventHandler Completed;

        #endregion

        #region Public Methods

        public void StartWatching()
        {
            _listen = new CancellationTokenSource();
            var listen = _listen.Token;
#pragma warning disable 0219
            // Each call starts a new listener task with its own token. Calling it again without
            // StopWatching leaves two listeners taking from the same queue.
            Task.Factory.StartNew(() => EventListener(listen));
            Watcher.EnableRaisingEvents = true;
            Log.Debug("*** Started watching file system events under " + RootFolder.FullName + "***");
        }

        public void StopWatching()
        {
            Watcher.EnableRaisingEvents = false;
            // This ends the listener's Take, so a later StartWatching does not leave it running
            // beside the new one.
            _listen.Cancel();
            Log.Debug("*** Stopped watching file system events under " + RootFolder.FullName + "***");
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Raises the Completed event.
        /// </summary>
        protected virtual void OnQueueEmpty(ReportProgressArgument reportProgressArgument)
        {
            // Set the init event if the list is finished
            InitDone.Set();
             
            var handler = Completed;
            if (handler != null)
            {
                handler(this, new RunWorkerCompletedEventArgs(reportProgressArgument, null, false));
            }
            else
            {
                Log.Warn("Nobody listens to my Completed event!");
            }
        }

        protected virtual void OnStarting(JobStartingEventArgs args)
        {
            var handler = Starting;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void PriorityQueueEvent(object sender, FileSystemEventArgs args)
        {
            // Startup changes and watcher events are queued the same way, so the duplicate check
            // applies to both.
            QueueUniqueEvent(new QueuedItem(null, args, 0));
        }

        private void EventReceiver(object sender, FileSystemEventArgs e)
        {
            QueueUniqueEvent(new QueuedItem(null, e, 0));
        }

        /// <summary>
        /// Raises the Progress event.
        /// </summary>
        private void OnProgress(int percentProgress, object data)
        {
            var handler = Progress;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percentProgress, data));
            }
        }

        /// <summary>
        /// The depth is the number of separator-separated parts in the path. Processing the initial
        /// changes in ascending depth handles parents before their children.
        /// </summary>
        private object Depth(FileSystemEventArgs arg)
        {
            return arg.FullPath.Split(Path.DirectorySeparatorChar).Count();
        }

        #endregion

        #region Queue & Event Handling Methods

        // QueueUniqueEvent ensures that no duplicate events exist at the same time
        private bool QueueUniqueEvent(QueuedItem queuedItem)
        {
            lock (_eventQueue)
            {
                // The duplicate check is a linear scan under the lock, using
                // FileSystemEventArgsComparer to decide which items count as equal.
                if (!_eventQueue.Contains(queuedItem, new FileSystemEventArgsComparer()))
                {
                    _eventQueue.Add(queuedItem);
                    return true;
                }
            }
            // An equal QueuedItem was already queued (only one equal item may be queued at a time)
            return false;
        }

        /// <summary>
        /// Returns minimum QueuedTime + QueuedDelay from all QueuedItem in queue. 
        /// </summary>
        private DateTime MinEvent()
        {
            lock (_eventQueue)
            {
                try
                {
                    return _eventQueue.Min(x => x.QueuedTime + x.QueuedDelay);
                }
                catch (InvalidOperationException)
                {
                    // queue count was zero
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Returns the number of items in the queue. 
        /// </summary>
        private int CountEvents()
		{
			lock (_eventQueue)
			{
				return _eventQueue.Count;
			}
		}

        private bool ContainsNoEvents(string path)
        {
            lock (_eventQueue)
            {
                var eventArray = _eventQueue.ToArray();
				if(eventArray.Any(fsEvent => fsEvent.OperationArgs.FullPath.Equals(path, StringComparison.OrdinalIgnoreCase)))
				    return false;
            }
            return true;
        }

        /// <summary>
        /// A queue event listener prevents more than 1 server HunkChange from taking place (first has to finish before new one can begin) and also gathers multiple events to be sure a complete operation or set of operations should take place. It also treates all different kinds of possible events in order to initiate the correct HunkChange. 
        /// </summary>
        private void EventListener(CancellationToken listen)
        {
            ReportProgressArgument reportProgressArgument = null;
            int progressCount = 0;

            while (!listen.IsCancellationRequested)
            {
                // Take blocks until an item arrives or StopWatching cancels it. Each pass ends in
                // the finally block, so progress and completion are reported even when the item
                // is skipped or fails.
                QueuedItem queuedItem;
                try
                {
                    queuedItem = _eventQueue.Take(listen);  // Blocking
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                if (queuedItem.QueuedDelay > TimeSpan.Zero)
                {
                    var sleepUntil = queuedItem.QueuedTime + queuedItem.QueuedDelay;
                    // QueuedTime is set from DateTime.UtcNow when an item is requeued, so the due
                    // time is compared against UtcNow here.
                    if (sleepUntil > DateTime.UtcNow)
                    {
                        // An item that is not yet due goes back into the queue. If an equal item
                        // is already queued, this copy is dropped and nothing sleeps.
                        if (!QueueUniqueEvent(queuedItem))
                            continue;

                        // if we have to wait (sleepUntil is greater than now), rather sleep the processor a little bit until the wait-time is over.
                        var queueNow = DateTime.UtcNow;
                        // MinEvent compares against DateTime.Now when the queue is empty, but the
                        // requeue above means it always holds at least this item here.
                        var minEvent = MinEvent();

                        // Queue for the minimum time (same as the minEvent.QueueTime)
                        var queueFor = minEvent - queueNow;
                        // Another queued item is already due, so loop straight back and take it
                        // without sleeping.
                        if (queueFor <= TimeSpan.Zero)
                            continue;

                        // Completion is raised while every queued item is still waiting out a
                        // delay, so InitDone is set and listeners are not held back by retries.
                        OnQueueEmpty(reportProgressArgument);
                        // max 500 milliseconds
                        Thread.Sleep(queueFor > TimeSpan.FromMilliseconds(500) ? TimeSpan.FromMilliseconds(500) : queueFor);

                        continue;
                    }
                }

                // CountEvents takes the queue lock, so it is only called when debug output will
                // actually be written.
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Took {0}, {1} ({2} event(s) remaining)", queuedItem.OperationArgs.ChangeType, queuedItem.OperationArgs.FullPath, CountEvents());
                }

                // to avoid the Progress being at 100% when adding a virgin root folder, first add all events to the queue and then fire OnProgressChanged
                // post backgrounder start event
                if (reportProgressArgument == null)
                {
                    var operationGuid = GuidFactory.CreateNewGuid();
                    reportProgressArgument = new ReportProgressArgument(new FileOperationProgress()) {OperationGuid = operationGuid};
                    OnStarting(new JobStartingEventArgs(operationGuid, "", false, true, true));
                }

                try
                {
                    // Paths the scanner ignores are dropped. Because of continue, the finally
                    // block still updates progress for them.
                    if (_scanner.Ignored(new FileInfo(queuedItem.OperationArgs.FullPath)))
                    {
                        continue;
                    }
                    var item = LookUpItem(queuedItem.OperationArgs);

                    // Deletes with a known item run on a separate task so the listener is not held
                    // up. Their failures are only logged by the continuation and are never
                    // retried.
                    if (queuedItem.OperationArgs.ChangeType == WatcherChangeTypes.Deleted && item != null)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            // If ReceiveCreateEvent returns true, the delete is not passed to
                            // HandleEvent.
                            if (!ReceiveCreateEvent(item))
                            {
                                HandleEvent(item, queuedItem.OperationArgs);
                            }
                        }).ContinueWith(task =>
                        {
                            if (task.Exception != null)
                            {
                                Log.ErrorFormat("Error when handling a delete operation on {0}: {1}", item.Guid, task.Exception.InnerException);
                            }
                        }, TaskContinuationOptions.OnlyOnFaulted);
                    }
                    else
                    {
                        HandleEvent(item, queuedItem.OperationArgs);
                        // After a folder event, its whole subtree is queued as Created events.
                        // This catches contents that arrived without events of their own, such as
                        // a folder moved in.
                        if (Directory.Exists(queuedItem.OperationArgs.FullPath))
                        {
                            var directoryContent = new List<string>(Directory.EnumerateFileSystemEntries(queuedItem.OperationArgs.FullPath, "*", SearchOption.AllDirectories));
                            Log.Debug("Found event for folder - Checks if queue contains events for items");

                            // The subtree is only expanded when nothing is queued for the folder
                            // path itself. The match ignores case, as Windows paths do.
                            if (directoryContent.Count > 0 && ContainsNoEvents(queuedItem.OperationArgs.FullPath))
                            {
                                Log.DebugFormat("Folder event received for {0}. Also creates events for {1} items inside.", queuedItem.OperationArgs.FullPath, directoryContent.Count);
                                var count = 0;
                                foreach (var path in directoryContent)
                                {
                                    // Entries named exactly .bravaza are not queued.
                                    if (!Path.GetFileName(path).Equals(".bravaza"))
                                    {
                                        // The relative name is the path with the root folder and
                                        // one separator removed. For example, root C:\B and path
                                        // C:\B\x\y.txt give x\y.txt.
                                        var fsea = new FileSystemEventArgs(WatcherChangeTypes.Created, RootFolder.FullName, path.Remove(0, RootFolder.FullName.Length + 1));
                                        QueueUniqueEvent(new QueuedItem(null, fsea, 0));
                                        count++;
                                    }
                                }
                                Log.DebugFormat("Number of events actually created: {0}", count);
                            }
                        }
                    }
                }
                catch (StoreNotFoundException e)
                {
                    // TryCount is raised before the timeout is worked out. The first failure
                    // therefore sees TryCount 1 and gets the short delay.
                    queuedItem.TryCount += 1;
                    long sleepFor = RetryTimeoutForStoreNotFoundException(e, queuedItem);

                    if (sleepFor != -1)
                    {
                        // TryCount + 1 is the number of the coming attempt, not the count so far.
                        Log.DebugFormat("StoreNotFoundException for {0}, putting back in queue for attempt {1} with delay {2}", queuedItem.OperationArgs.FullPath, queuedItem.TryCount + 1, sleepFor);
                        queuedItem.QueuedTime = DateTime.UtcNow;
                        queuedItem.QueuedDelay = TimeSpan.FromMilliseconds(sleepFor);
                        QueueUniqueEvent(queuedItem);
                    }
                    else
                    {
                        Log.WarnFormat("StoreNotFoundException for {0}, removing from queue after {1} attempts", queuedItem.OperationArgs.FullPath,
                            queuedItem.TryCount);
                    }
                }
                catch (MissingParentException e)
                {
                    DirectoryInfo parent = e.MissingParent;
                    // A parent whose only content is the .shared.bravaza file gets a Deleted
                    // event of its own.
                    if (parent.Exists && parent.ContainsOnlyDotSharedDotBravazaFile())
                    {
                        Log.InfoFormat("Folder {0} contains only .shared.bravaza file (not even .bravaza file) --> delete!", parent.FullName);
                        QueuedItem qi = new QueuedItem(null, new FileSystemEventArgs(WatcherChangeTypes.Deleted, RootFolder.FullName, parent.FullName.Remove(0, RootFolder.FullName.Length + 1)), 0);
                        QueueUniqueEvent(qi);
                    }
                        
                    
                    // The item is retried only while the parent still exists and still holds
                    // bravaza files. Otherwise it is dropped without a log entry.
                    if (parent.Exists && !parent.ContainsNoBravazaFiles())
                    {
                        queuedItem.TryCount += 1;
                        long sleepFor = RetryTimeoutForMissingParentException(e, queuedItem);

                        if (sleepFor != -1)
                        {
                            Log.DebugFormat("Parent directory .bravaza missing for {0}, putting back in queue for attempt {1} with delay {2}", queuedItem.OperationArgs.FullPath, queuedItem.TryCount + 1,
                                sleepFor);
                            queuedItem.QueuedTime = DateTime.UtcNow;
                            queuedItem.QueuedDelay = TimeSpan.FromMilliseconds(sleepFor);
                            QueueUniqueEvent(queuedItem);
                        }
                        else
                        {
                            Log.WarnFormat("Parent directory .bravaza missing for {0}, removing from queue after {1} attempts", queuedItem.OperationArgs.FullPath,
                                queuedItem.TryCount);
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    // Failing to find a directory during a delete means it is already gone, so
                    // nothing is retried.
                    if (queuedItem.OperationArgs.ChangeType == WatcherChangeTypes.Deleted)
                    {
                        Log.Debug("Directory not found when trying to delete " + queuedItem.OperationArgs.FullPath + " - OK!");
                    }
                    else if (!Directory.Exists(Path.GetDirectoryName(queuedItem.OperationArgs.FullPath)))
                    {
                        // The event's own folder is gone, so the path cannot come back without
                        // events of its own; the event is dropped.
                        Log.DebugFormat("Folder of {0} is gone - dropping its {1} event", queuedItem.OperationArgs.FullPath, queuedItem.OperationArgs.ChangeType);
                    }
                    else
                    {
                        Log.DebugFormat("Directory not found when performing {0} on {1} - retrying", queuedItem.OperationArgs.ChangeType, queuedItem.OperationArgs.FullPath);
                        // This retry has no TryCount limit while the event's folder exists. The
                        // sleep blocks the listener thread, so it throttles how often the event
                        // comes back.
                        Thread.Sleep(500);
                        QueueUniqueEvent(queuedItem);
                    }
                }
                catch (IOException e)
                {
                    queuedItem.TryCount += 1;
                    long sleepFor = RetryTimeoutForIOException(e, queuedItem);
                    if (sleepFor != -1)
                    {
                        Log.DebugFormat("IOException (locked file) for {0}, putting back in queue for attempt {1} with delay {2}", queuedItem.OperationArgs.FullPath, queuedItem.TryCount + 1, sleepFor);
                        queuedItem.QueuedTime = DateTime.UtcNow;
                        queuedItem.QueuedDelay = TimeSpan.FromMilliseconds(sleepFor);
                        QueueUniqueEvent(queuedItem);
                    }
                    else
                    {
                        Log.WarnFormat("IOException for {0}, removing from queue after {1} attempts", queuedItem.OperationArgs.FullPath,
                            queuedItem.TryCount);
                    }
                }
                catch (ItemInTransactionException)
                {
                    // The item is retried every WaitForCommitDelay (200 ms) until the transaction
                    // is committed, with no limit on attempts.
                    Log.Debug("Item is in transaction, wait: " + queuedItem.OperationArgs.FullPath);
                    queuedItem.QueuedTime = DateTime.UtcNow;
                    queuedItem.QueuedDelay = TimeSpan.FromMilliseconds(WaitForCommitDelay);
                    QueueUniqueEvent(queuedItem);
                }
                catch (Exception e)
                {
                    Log.Warn("Exception when handling event " + queuedItem.OperationArgs.FullPath + ", " + queuedItem.OperationArgs.ChangeType, e);
                }
                finally
                {
                    // When the queue is empty the batch ends: progress goes to 100 and Completed
                    // is raised. The counters are reset for the next batch.
                    if (CountEvents() == 0)
                    {
                        OnProgress(100, reportProgressArgument);
                        OnQueueEmpty(reportProgressArgument);
                        reportProgressArgument = null;
                        progressCount = 0;
                    }
                    else
                    {
                        // The total is the number already handled plus the number queued, so it
                        // grows as new events arrive. For example, 3 done with 1 left reports 75.
                        progressCount++;
                        reportProgressArgument.FileNumber = progressCount;
                        var countLeft = CountEvents();
                        reportProgressArgument.TotalNumberOfFiles = progressCount + countLeft;
                        var progress = (double) progressCount/(progressCount + countLeft);
                        OnProgress((int) (progress*100), reportProgressArgument);
                    }
                }
            }
        }

        private long RetryTimeoutForException(Exception e, QueuedItem qi)
        {
            if (e == null || qi == null)
            {
                return -1;
            }
            var storeNotFoundException = e as StoreNotFoundException;
            if(storeNotFoundException !=null)
            {
                return RetryTimeoutForStoreNotFoundException(storeNotFoundException, qi);
            }
            var missingParentException = e as MissingParentException;
            if (missingParentException != null)
            {
                return RetryTimeoutForMissingParentException(missingParentException, qi);
            }
            return -1;
        }

        /// <summary>
        /// Maximum number of tries reached when returns -1
        /// </summary>
        private long RetryTimeoutForStoreNotFoundException(StoreNotFoundException e, QueuedItem qi)
        {
            // Schedule: the first failure waits 1 s, each later one waits 10 s, and once TryCount
            // reaches 10 the item is given up.
            if (qi.TryCount >= 10) return -1;
            if (qi.TryCount == 1)
            {
                return 1000L;
            }
            return 10000L;
        }

        /// <summary>
        /// Maximum number of tries reached when returns -1
        /// </summary>
        private long RetryTimeoutForMissingParentException(MissingParentException e, QueuedItem qi)
        {
            // Schedule: the first failure waits 10 s, failures 2 to 4 wait 60 s, failures 5 to 9
            // wait 5 min, and at 10 the item is given up.
            if (qi.TryCount >= 10) return -1;
            if (qi.TryCount == 1)
            {
                return 10000L;
            }
            if (qi.TryCount < 5)
            {
                return 60000L;    
            }
            return 5*60000L; // 5 minutes
        }

        /// <summary>
        /// Should only retry IOExceptions indicating that file is in use by another process (Retry should also NOT be performed if the source file doesn't exist anymore, e.g. NebulaImporter's temporary file locked for writing before moving to .bravaza-folder)
        /// </summary>
        /// <returns>-1 if no retry should be made, positive number for milliseconds to retry with</returns>
        private long RetryTimeoutForIOException(IOException e, QueuedItem qi)
        {
            // http://msdn.microsoft.com/en-us/library/system.ioexception.hresult.aspx
            int HR = Marshal.GetHRForException(e) & 0xFFFF;

            // Only sharing violations (32) and lock violations (33) are retried. Any other
            // IOException drops the item.
            if (HR == (int) Win32ErrorCodes.ERROR_SHARING_VIOLATION || HR == (int) Win32ErrorCodes.ERROR_LOCK_VIOLATION) // https://msdn.microsoft.com/en-us/library/windows/desktop/ms681382
            {
                // The process cannot access the file because it is being used by another process.
                // The process cannot access the file because another process has locked a portion of the file.
                return 5000; // retry with 5 seconds delay
            }
            return -1;
        }

        #endregion
    }
}

/*
 * Connects a plain folder tree and an encrypted folder tree through filesystem watchers, sync
 * providers, a share factory and a local WCF server, and merges their separate job events into one
 * progress stream for a progress view model. Init must run first: it builds the encrypted side,
 * blocks until that side's initial pass signals done, then builds and starts the plain side. Both
 * watchers report to one SynchronizerProgress, which keeps a single job guid while either side is
 * busy and raises StartProgress and StopProgress. Creating a share pauses the encrypted watcher
 * until the share completes. Stop pauses both watchers, and Dispose also drops the event
 * subscriptions, providers, server and retry queues.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Sharing;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using ZenneRo.Properties;
using ZenneRo.ViewModels;
using log4net;

namespace ZenneRo
{
    public class Synchronizer : IDisposable
    {
        /// <summary>
        /// May be null; every use of it, here and in SynchronizerProgress, is guarded, so the class
        /// then runs without reporting progress.
        /// </summary>
        private readonly ProgressVM _progressVM;
        public event EventHandler StartProgress;
        public event EventHandler StopProgress;

        private ILog _logger;
        private EncryptedFilesystem _efs;
        private PlainFilesystem _pfs;
        private PlainFSProvider _plainFSProvider;
        private EncryptedFSProvider _encryptedFSProvider;
        private RetryQueue _retryPlainQueue;
        private RetryQueue _retryEncryptedQueue;
        private SynchronizerProgress _synchronizerProgress;
        private WcfServer _wcfServer;
        private ShareFactory _shareFactory;

        public Synchronizer(ProgressVM progressVM)
        {
            _progressVM = progressVM;
        }

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        public IShareFactory ShareFactory { get { return _shareFactory; }}

        private ILog Log
        {
            get
            {
                // Creates the logger on first use and reuses it afterwards.
                return _logger ?? (_logger = LogManager.GetLogger(typeof(Synchronizer)));
            }
        }
        
        /// <summary>
        /// Each filesystem is unhooked only when the progress tracker also exists, so the handlers
        /// are removed before the tracker reference is cleared below. Fields are nulled as they are
        /// released, so a repeated call skips those steps.
        /// </summary>
        public void Dispose()
        {
            if ((_efs != null) && (_synchronizerProgress != null))
            {
                _efs.StopWatching();
                _efs.Starting -= _synchronizerProgress.SyncJobStarting;
                _efs.Progress -= _synchronizerProgress.SyncProgress;
                _efs.Completed -= _synchronizerProgress.SyncJobCompleted;
                _efs = null;
            }
            if ((_pfs != null) && (_synchronizerProgress != null))
            {
                _pfs.StopWatching();
                _pfs.Starting -= _synchronizerProgress.SyncJobStarting;
                _pfs.Progress -= _synchronizerProgress.SyncProgress;
                _pfs.Completed -= _synchronizerProgress.SyncJobCompleted;
                _pfs = null;
            }
            if (_encryptedFSProvider != null)
            {
                _encryptedFSProvider.ItemConflict -= ConflictingItem;
                _encryptedFSProvider.Dispose();
                _encryptedFSProvider = null;
            }

            if (_plainFSProvider != null)
            {
                _plainFSProvider.ItemConflict -= ConflictingItem;
                _plainFSProvider.Dispose();
                _plainFSProvider = null;
            }
            _synchronizerProgress = null;
            if (_wcfServer != null)
            {
                _wcfServer.Stop();
            }
            // The retry queues' timers would otherwise go on handing items to the disposed providers.
            if (_retryPlainQueue != null)
            {
                _retryPlainQueue.Dispose();
                _retryEncryptedQueue.Dispose();
            }
        }

        /// <summary>
        /// Returns true once both watchers are running. It returns false after logging an
        /// AggregateException and its inner exceptions. Any other exception is logged and rethrown.
        /// Share factory events and the WCF server are already wired before the try, so they stay
        /// in place on either failure path.
        /// </summary>
        public bool Init(DirectoryInfo plainRoot, DirectoryInfo encryptedRoot)
        {
            // The database directory is created before LocalDB.Instance is read.
            var dbDir = BravazaConfiguration.GetDBDir();
            if (!dbDir.Exists)
            {
                dbDir.Create();
            }
            ILocalDB localDB = LocalDB.Instance;
            _shareFactory = new ShareFactory(plainRoot, encryptedRoot, FileCryptFactory.Instance);
            _shareFactory.CreateShareError += CreateShareError;
            _shareFactory.CreateShareStarting += CreateShareStart;
            _shareFactory.CreateShareProgress += CreateShareProgress;
            _shareFactory.CreateShareCompleted += CreateShareComplete;
    
            var shareHandler = new ShareHandler(_shareFactory, plainRoot, encryptedRoot);
            _shareFactory.ShareHandler = shareHandler;


            // The server is given the share handler's window callback, which it can call to open
            // the share window.
            _wcfServer = WcfServer.Init(shareHandler.InvokeShareWindow);

            // Queues for when we experience difficulties, low priority tasks
            var conflictingJobsQueue = new FSQueue();
            var encryptedJobsFromServer = new FSQueue();

            try
            {
                // The current StartProgress and StopProgress delegates are captured here by value.
                // Handlers subscribed after Init are never called by the tracker.
                _synchronizerProgress = new SynchronizerProgress(_progressVM, StartProgress, StopProgress);
                var fileCryptFactory = new FileCryptFactory();
                var initJobGuid = GuidFactory.CreateNewGuid();
                var initJobStarting = new JobStartingEventArgs(initJobGuid)
                                          {
                                              IsIndeterminate = true,
                                              OperationDescription = "Bravaza initializing"
                                          };
                // A separate indeterminate "initializing" job is shown while the encrypted side
                // does its first pass.
                if (_progressVM != null)
                {
                    _progressVM.JobStarting(this, initJobStarting);
                }
                // Both providers get both retry queues, in opposite order: each provider is given
                // its own queue first and the other side's queue second.
                var retryPlainQueue = _retryPlainQueue = new RetryQueue();
                var retryEncryptedQueue = _retryEncryptedQueue = new RetryQueue();
                try
                {
                    if (_progressVM != null)
                    {
                        _progressVM.ReportProgress(this,
                                                    new ProgressChangedEventArgs(0, new ReportProgressArgument
                                                                                        {
                                                                                            OperationGuid =
                                                                                                initJobGuid,
                                                                                            IsIndeterminate = true
                                                                                        }));
                    }
                    _efs = new EncryptedFilesystem(encryptedRoot, localDB, encryptedJobsFromServer, _shareFactory, fileCryptFactory);
                    _efs.Starting += _synchronizerProgress.SyncJobStarting;
                    _efs.Progress += _synchronizerProgress.SyncProgress;
                    _efs.Completed += _synchronizerProgress.SyncJobCompleted;
                    _plainFSProvider = new PlainFSProvider(localDB, encryptedJobsFromServer, plainRoot, encryptedRoot, fileCryptFactory, retryPlainQueue, retryEncryptedQueue);
                    _plainFSProvider.ItemConflict += ConflictingItem;
                    _efs.StartWatching();
                    // Blocks the calling thread until the encrypted watcher signals that its
                    // initial pass is done. The plain side below is not created before that.
                    _efs.InitDone.WaitOne();
                }
                finally
                {
                    if (_progressVM != null)
                    {
                        _progressVM.ReportCompleted(this,
                                                    new RunWorkerCompletedEventArgs(new ReportProgressArgument
                                                                                        {
                                                                                            OperationGuid =
                                                                                                initJobGuid
                                                                                        },
                                                                                    null, false));
                    }
                }
                // The plain watcher writes into conflictingJobsQueue, which the encrypted provider
                // created next reads.
                _pfs = new PlainFilesystem(plainRoot, localDB, conflictingJobsQueue, _shareFactory, fileCryptFactory);
                _pfs.Starting += _synchronizerProgress.SyncJobStarting;
                _pfs.Progress += _synchronizerProgress.SyncProgress;
                _pfs.Completed += _synchronizerProgress.SyncJobCompleted;
                _pfs.BeforeReverseMove += BeforeReverseMove;
                _encryptedFSProvider = new EncryptedFSProvider(localDB, conflictingJobsQueue, plainRoot, encryptedRoot, fileCryptFactory, _shareFactory, retryEncryptedQueue, retryPlainQueue);
                _encryptedFSProvider.ItemConflict += ConflictingItem;
                _pfs.StartWatching();
                return true;
            }
            catch (AggregateException ae)
            {
                Log.Error("Aggregate error during initialization: ");
                var failureMessage = new StringBuilder("Something went wrong during initialization, detailed error is logged\n");
                foreach (var e in ae.InnerExceptions)
                {
                    Log.Error("--- Inner Exception: ", e);
                    failureMessage = failureMessage.Append("\n").Append(e.Message);
                }
                return false;

            }catch(Exception e)
            {
                Log.Error("Unable to initialize synchronizer: ", e);
                throw;
            }
        }

        /// <summary>
        /// Only pauses watching. Subscriptions and providers stay in place, unlike Dispose.
        /// </summary>
        public void Stop()
        {
            if (_efs != null)
            {
                _efs.StopWatching();
            }
            if (_pfs != null)
            {
                _pfs.StopWatching();
            }
        }

        /// <summary>
        /// The dialog is shown through the GUI dispatcher with Invoke, so the thread raising the
        /// event waits until the user closes it.
        /// </summary>
        private void BeforeReverseMove(object sender, EventArgs eventArgs)
        {
            GuiOperation errorMessage = () =>
                    MessageBox.Show(Resources.SynchronizerMoveShareWithinShareMsg,
                    Resources.SynchronizerMoveShareWithinShareTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            App.GuiDispatcher.Invoke(DispatcherPriority.Normal, errorMessage);
        }

        private delegate void ErrorDialog(EventArgs e);

        private delegate void MessageWindow(String message);
        private delegate void GuiOperation();

        /// <summary>
        /// MessageBox.Show runs on whatever thread raises the event.
        /// </summary>
        private void CreateShareError(object sender, ExceptionArgs args)
        {
            Log.Error("Create share error:", args.Error);
            MessageBox.Show(args.Error.Message);
        }

        /// <summary>
        /// Only logs the conflict, with the item's relative path and operation.
        /// </summary>
        private void ConflictingItem(object sender, ItemConflictEventArgs args)
        {
            Log.Error("Conflicting item: " + args.Item.Item.FullRelativePath + ", operation " + args.Item.OperationArgs, args.Exception);
        }

        // Called when creating a share is started
        private void CreateShareStart(object sender, JobStartingEventArgs args)
        {
            // Encrypted watching stays paused until CreateShareComplete restarts it.
            _efs.StopWatching();
            if (_synchronizerProgress != null)
            {
                _synchronizerProgress.CreateShareStart(sender, args);
            }
        }

        // Called when createing a share progresses
        private void CreateShareProgress(object sender, ProgressChangedEventArgs args)
        {
            if (_synchronizerProgress != null)
            {
                _synchronizerProgress.CreateShareProgress(sender, args);
            }
        }

        // Called when a creation of a share is completed
        private void CreateShareComplete(object sender, RunWorkerCompletedEventArgs args)
        {
            if(_synchronizerProgress != null)
            {
                _synchronizerProgress.CreateShareComplete(sender, args);
            }
            _efs.StartWatching();
        }

        /// <summary>
        /// Turns the start, progress and completion events of the two watchers, plus share creation
        /// events, into one job in the progress view model. The upload flag is set by the plain
        /// watcher and the download flag by the encrypted watcher.
        /// </summary>
        private class SynchronizerProgress
        {
            private readonly ProgressVM _progressVM;
            private ReportProgressArgument _plainProgress;
            private ReportProgressArgument _encryptedProgress;
            private bool _indeterminateJob;
            private BravazaGuid _combinedJobGuid;

            // Operations are split between encrypted and plain filesystem.
            // These variables keep track of this and makes sure that there
            // is no conflicting progress reports
            private bool _uploadRunning;
            private bool _downloadRunning;
            private readonly EventHandler _onStartProgress;
            private readonly EventHandler _onStopProgress;

            

            public SynchronizerProgress(ProgressVM progressVM, EventHandler onStartProgress, EventHandler onStopProgress)
            {
                _progressVM = progressVM;
                _onStartProgress = onStartProgress;
                _onStopProgress = onStopProgress;
            }

            /// <summary>
            /// Only the first side to start, while neither flag is set, creates the combined guid
            /// and shows the job. If the encrypted side starts while the plain side runs, only its
            /// flag is set, and both keep reporting under the first guid. The first starter alone
            /// decides whether the job is indeterminate.
            /// </summary>
            internal void SyncJobStarting(object sender, JobStartingEventArgs e)
            {
                // Create a common guid for the progress, but only once
                if (!_downloadRunning && !_uploadRunning)
                {
                    _combinedJobGuid = GuidFactory.CreateNewGuid();
                    if (_progressVM != null)
                    {
                        _progressVM.JobStarting(sender,
                                                new JobStartingEventArgs(_combinedJobGuid, e.OperationDescription,
                                                                          e.IsIndeterminate, e.ShouldNotifyUser, e.ShowProgressWindow));
                    }
                    _indeterminateJob = e.IsIndeterminate;

                    // Notify progress window
                    OnProgressStarting();
                }

                // Any sender that is not a PlainFilesystem counts as the download side.
                if (sender is PlainFilesystem)
                {
                    _uploadRunning = true;
                }
                else
                {
                    _downloadRunning = true;
                }
            }

            private void OnProgressStarting()
            {
                var startProgress = _onStartProgress;
                if (startProgress != null)
                {
                    startProgress(this, new EventArgs());
                }
            }

            private void OnProgressStopping()
            {
                var stopProgress = _onStopProgress;
                if (stopProgress != null)
                {
                    stopProgress(this, new EventArgs());
                }
            }

            /// <summary>
            /// Keeps the last report from each side and reports their combined file ratio. Example:
            /// plain at 3 of 10 files and encrypted at 1 of 5 gives 4 of 15, so (int)(400.0 / 15) =
            /// 26 percent. An indeterminate job always reports 0 percent.
            /// </summary>
            internal void SyncProgress(object sender, ProgressChangedEventArgs e)
            {
                int progress, total;
                if (_indeterminateJob)
                {
                    progress = 0;
                    total = 1;
                }
                else
                {
                    // Get progress reports from corresponding filesystems
                    if (sender is PlainFilesystem)
                    {
                        // A UserState that is not a ReportProgressArgument becomes null and then
                        // counts as zero files.
                        _plainProgress = e.UserState as ReportProgressArgument;
                    }
                    else if (sender is EncryptedFilesystem)
                    {
                        _encryptedProgress = e.UserState as ReportProgressArgument;
                    }

                    progress = (_plainProgress == null ? 0 : _plainProgress.FileNumber) +
                               (_encryptedProgress == null ? 0 : _encryptedProgress.FileNumber);
                    total = (_plainProgress == null ? 0 : _plainProgress.TotalNumberOfFiles) +
                            (_encryptedProgress == null ? 0 : _encryptedProgress.TotalNumberOfFiles);

                    // With no totals from either side, StopProgress is raised and nothing is
                    // reported to the view model.
                    if (total == 0)
                    {
                        // We don't know the size of the operation
                        OnProgressStopping();
                        return;
                    }
                }

                if (_progressVM != null)
                {
                    _progressVM.ReportProgress(sender, new ProgressChangedEventArgs((int)(progress * 100.0 / total), new ReportProgressArgument { OperationGuid = _combinedJobGuid }));
                }
            }

            /// <summary>
            /// A completed report reaches the view model unless both sides were running. Example:
            /// both running, plain completes: no report, upload cleared. Then encrypted completes:
            /// the report goes out, both flags are clear, and StopProgress is raised.
            /// </summary>
            internal void SyncJobCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                var progressArgs = new ReportProgressArgument { OperationGuid = _combinedJobGuid };
                // The sync is not completed until we are done with *both* the plain and encrypted files
                if (!_uploadRunning || !_downloadRunning)
                {
                    if (_progressVM != null)
                    {
                        _progressVM.ReportCompleted(sender, new RunWorkerCompletedEventArgs(progressArgs, null, false));
                    }
                }
                // A sender of any other type clears neither flag, so StopProgress is raised only
                // if both were already clear.
                if (sender is PlainFilesystem)
                {
                    _uploadRunning = false;
                }
                else if (sender is EncryptedFilesystem)
                {
                    _downloadRunning = false;
                }
                if (!_uploadRunning && !_downloadRunning) OnProgressStopping();
            }

            // Called when progress is starting when creating a share
            internal void CreateShareStart(object sender, JobStartingEventArgs args)
            {
                if (_uploadRunning || _downloadRunning)
                {
                    args = new JobStartingEventArgs(_combinedJobGuid, args.OperationDescription, args.IsIndeterminate, args.ShouldNotifyUser, args.ShowProgressWindow);
                }
                else
                {
                    _combinedJobGuid = args.OperationGuid;
                }
                OnProgressStarting();
                if (_progressVM != null)
                {
                    _progressVM.JobStarting(sender, args);
                }
            }

            // Called when progress is reporrted when creating a share
            internal void CreateShareProgress(object sender, ProgressChangedEventArgs args)
            {
                // The cast throws if UserState is not a ReportProgressArgument.
                var progressArgs = (ReportProgressArgument)args.UserState;
                // If the share start was recast under the combined guid, set that guid instead. The
                // progress should not be confused with independent sync operation.
                if (!_combinedJobGuid.Equals(progressArgs.OperationGuid))
                {
                    progressArgs = new ReportProgressArgument { OperationGuid = _combinedJobGuid };
                }
                if (_progressVM != null)
                {
                    _progressVM.ReportProgress(sender, new ProgressChangedEventArgs(args.ProgressPercentage, progressArgs));
                }
            }

            // Called when progress is completed when creating a share
            internal void CreateShareComplete(object sender, RunWorkerCompletedEventArgs args)
            {
                var progressArgs = new ReportProgressArgument { OperationGuid = _combinedJobGuid };
                OnProgressStopping();
                if (_progressVM != null)
                {
                    _progressVM.ReportCompleted(sender, new RunWorkerCompletedEventArgs(progressArgs, args.Error, args.Cancelled));
                }
            }
        }
    }
}

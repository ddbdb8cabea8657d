/*
 * Drives the first startup wizard page: it runs application initialization as a task, waits a
 * bounded time for it when the user moves on, and picks the next page from IsNewUser. Through
 * IVersionUpdateNotification, a reported update sets UpdateAvailable, which forces ActionsEnabled
 * to false and raises change notices for ActionsEnabled and CanGoNext. UpdateClient downloads an
 * installer into the temp directory and, in a continuation, either launches it and shuts the
 * application down or shows a failure text naming the downloaded file. The InitService getter
 * subscribes to the service's events on first access, so handlers are attached once per instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Bravaza.Common;
using Bravaza.Model.VersionCheck;
using ZenneRo.Initialization;
using ZenneRo.Properties;
using System.ServiceModel;

namespace ZenneRo.ViewModels
{
    public class FirstTimeVM : InitWizardBaseVM, IVersionUpdateNotification
    {
        /// <summary>
        /// Milliseconds WaitForAppInit blocks on an unfinished init task; if the task is still
        /// running after that, the wait still counts as success and GetNextViewModel keeps the
        /// wizard on this page.
        /// </summary>
        private const int MaxWaitTime = 4000;

        bool _actionsEnabled = true;
        bool _updateAvailable;

        private bool _isNewUser = true;
        private bool _downloading;
        private Task appInitTask;
        private IInitializationService _initService;
        private bool _updateClientFailed;

        /// <summary>
        /// While an update is available this reads false whatever _actionsEnabled holds; the setter
        /// raises a change only when the stored flag actually changes.
        /// </summary>
        public override bool ActionsEnabled
        {
            get
            {
                return _actionsEnabled && !UpdateAvailable;
            }
            protected set
            {
                if (value == _actionsEnabled) 
                    return;
                _actionsEnabled = value;
                Notify( () => ActionsEnabled );
            }
        }

        public bool IsNewUser
        {
            get
            {
                return _isNewUser;
            }
            set
            {
                if (value == _isNewUser) return;
                _isNewUser = value;
                Notify(() => IsNewUser);
            }
        }

        public bool UpdateAvailable
        {
            get { return _updateAvailable; }
            set
            {
                if (value == _updateAvailable) return;
                _updateAvailable = value;
                Notify(() => UpdateAvailable);
                // ActionsEnabled and CanGoNext are derived from UpdateAvailable.
                Notify(() => ActionsEnabled);
                Notify(() => CanGoNext);
            }
        }

        /// <summary>
        /// Banner text; it switches to UpdateFailedText once UpdateTextForInstallFailed has set
        /// _updateClientFailed, and does not switch back.
        /// </summary>
        public string ClientUpdateAvailable
        {
            get { return _updateClientFailed ? UpdateFailedText : Resources.FirstTimePageNewVersionText; }
        }

        public string UpdateFailedText
        {
            get;
            private set;
        }

        public bool DownloadInProgress
        {
            get { return _downloading; }
            private set
            {
                if (_downloading != value)
                {
                    _downloading = value;
                    Notify(() => DownloadInProgress);
                    Notify(() => DownloadProgressVisiblity);
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so WPF keeps layout space for the progress indicator when
        /// no download runs.
        /// </summary>
        public Visibility DownloadProgressVisiblity
        {
            get
            {
                if (!_downloading)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        public override string WizardTitle
        {
            get { return Resources.WelcomeToBravaza; }
        }

        public override bool ShowHeaderLogo
        {
            get { return true; }
        }

        /// <summary>
        /// First page of the wizard; GetPreviousViewModel returns null to match.
        /// </summary>
        public override bool CanGoBack
        {
            get { return false; }
        }

        /// <summary>
        /// Binds lazily to the singleton service. The download events are wired only if
        /// VersionCheckService is non-null on this first access; it is not checked again later.
        /// </summary>
        public IInitializationService InitService
        {
            get
            {
                if (_initService == null)
                {
                    _initService = ZenneRoInitializationService.Instance;
                    _initService.ApplicationInitializationChanged += AppInitChanged;
                    _initService.ApplicationInitializationError += AppInitError;
                    if (_initService.VersionCheckService != null)
                    {
                        _initService.VersionCheckService.DownloadUpdateStarted += DownloadUpdateStarted;
                        _initService.VersionCheckService.DownloadUpdateCompleted += DownloadUpdateCompleted;
                    }
                }
                return _initService;
            }
        }

        /// <summary>
        /// If init has finished, the next page depends on IsNewUser. If init faulted, it runs once
        /// more. Otherwise the wizard stays on this page.
        /// </summary>
        public override InitWizardBaseVM GetNextViewModel()
        {
            // A task that faults during the bounded wait makes Wait throw, so WaitForAppInit
            // returns false and the page stays. Only a task already found faulted on a later call
            // reaches the single retry below.
            if (WaitForAppInit())
            {
                if (InitService.IsApplicationInitialized)
                {
                    return CreateNextViewModel();
                }
                // The retry is synchronous because InitializeBravaza blocks until the new task
                // ends, so IsApplicationInitialized can be checked at once.
                if (appInitTask != null && appInitTask.IsFaulted)
                {
                    InitializeBravaza();
                    return InitService.IsApplicationInitialized ? CreateNextViewModel() : this;
                }
                return this;
            }

            return this;
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            return null;
        }

        /// <summary>
        /// Only the flag is set; versionInfo is not read.
        /// </summary>
        public void NotifyUpdate(BravazaVersionInfo versionInfo)
        {
            UpdateAvailable = true;
        }

        /// <summary>
        /// Initializes bravaza
        /// </summary>
        internal void InitializeBravaza()
        {
            appInitTask = new Task(()=>
            {
                InitService.ApplicationInit(this);
            });

            // Runs only on a fault: it logs the first inner exception of the flattened
            // AggregateException, shows failure feedback, marks the page invalid and clears the
            // busy state.
            appInitTask.ContinueWith(task =>
                                         {
                                             var e = task.Exception.Flatten().InnerException;
                                             Log.Error("Failed to initialize Bravaza", e);
                                             FeedbackText = Resources.WizardFirstTimeInitializationFailed;
                                             IsValid = false;
                                             IsBusy = false;
                                         }, TaskContinuationOptions.OnlyOnFaulted);
            appInitTask.Start();
            try
            {
                // Blocks the caller until init ends; a fault is reported by the continuation
                // above, so the AggregateException Wait throws is dropped here.
                appInitTask.Wait();
            }
            catch (AggregateException)
            {
                // We do not want to throw any exceptions
            }
        }

        internal void UpdateClient()
        {
            // Also toggled by the service's DownloadUpdateStarted and DownloadUpdateCompleted
            // handlers when those were wired.
            DownloadInProgress = true;
            // The installer is downloaded into the user's temp directory.
            var tempDirectory = new DirectoryInfo(Path.GetTempPath());
            try
            {
               // DownloadClient runs on a pool thread, and StartInstaller receives the finished
               // task in a continuation, where a download failure shows up as t.Exception.
               Task.Factory.StartNew(()=>InitService.VersionCheckService.DownloadClient(tempDirectory))
                    .ContinueWith(t => StartInstaller(t));
            }
            catch (AggregateException e)
            {
                Log.Error("Failed to update client", e);
                ClientUpgradeFailed(e.InnerException);
            }
        }

        #region Private Methods

        /// <summary>
        /// Returns true when there is no task, it has already finished, or the bounded wait ended
        /// by completion or timeout; false only when Wait throws, after WaitExceptionHandler marks
        /// the page invalid. The finally block restores busy state and actions on every path.
        /// </summary>
        private bool WaitForAppInit()
        {
            if (appInitTask != null && appInitTask.IsCompleted == false)
            {
                FeedbackText = Resources.WizardFirstTimeContactServer;
                IsBusy = true;
                ActionsEnabled = false;
                try
                {
                    appInitTask.Wait(MaxWaitTime);
                    FeedbackText = string.Empty;
                    return true;
                }
                catch (ObjectDisposedException d)
                {
                    return WaitExceptionHandler(d);
                }
                catch (Exception e)
                {
                    return WaitExceptionHandler(e);
                }
                finally
                {
                    IsBusy = false;
                    ActionsEnabled = true;
                }
            }
            return true;
        }

        /// <summary>
        /// IsNewUser true leads to UserInfoVM, false to LoginVM; a new instance is built on each
        /// call.
        /// </summary>
        private InitWizardBaseVM CreateNextViewModel()
        {
            if (IsNewUser)
            {
                return new UserInfoVM();
            }
            else
            {
                return new LoginVM();
            }
        }

        /// <summary>
        /// Always returns false, so WaitForAppInit passes that result straight back and
        /// GetNextViewModel keeps this page.
        /// </summary>
        private bool WaitExceptionHandler(Exception exception)
        {
            Log.Warn("Failed to wait for Bravaza initialization", exception);
            FeedbackText = Resources.WizardFirstTimeInitializationFailed;
            IsValid = false;
            return false;
        }

        private void AppInitError(object sender, Exception e)
        {
            Log.Warn("????Is this ever called?????",e);
        }

        private void AppInitChanged(object sender, PropertyChangedEventArgs e)
        {
            Log.Info("AppInit changed to: " + e.PropertyName);
        }

        /// <summary>
        /// Clears the download state, refreshes ActionsEnabled and resets the override cursor to
        /// the arrow, then rethrows ex to the caller.
        /// </summary>
        private void ClientUpgradeFailed(Exception ex)
        {
            Log.Info("Client Upgrade Failed", ex);
            DownloadInProgress = false;
            Notify(() => ActionsEnabled);
            if (Cursors.Arrow != null)
            {
                if (Mouse.OverrideCursor != Cursors.Arrow)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
            
            throw ex;
        }

        /// <summary>
        /// Handlers for the version-check service events; they only mirror the download state into
        /// DownloadInProgress.
        /// </summary>
        private void DownloadUpdateCompleted(object sender, EventArgs e)
        {
            DownloadInProgress = false;
        }

        private void DownloadUpdateStarted(object sender, EventArgs e)
        {
            DownloadInProgress = true;
        }

        /// <summary>
        /// If the download task holds an exception, a message box is shown and the process exits
        /// with code -1. Otherwise the installer is started; a true result means the installer
        /// process responded, so logs are flushed and Shutdown is marshalled to the GUI dispatcher,
        /// because this runs on a continuation thread.
        /// </summary>
        private void StartInstaller(Task<FileInfo> t)
        {
            if (t.Exception != null)
            {
                MessageBox.Show(Resources.UnableToUpgradeDetail, Resources.UnableToUpgradeTitle);
                Environment.Exit(-1);

            }

            FileInfo installer = t.Result;
            DownloadInProgress = false;
            bool result = InstallerHelper.StartInstallerProcess(installer);
            if (result)
            {// If we get a repsonse from msiexec we terminate the program
                Log.Debug("The msiexec responds and we shut down now.");
                FlushLogBuffers();
                var terminate = new GuiOperation(Application.Current.Shutdown);
                InvokeInGuiDispatcher(terminate);
            }
            else
            {
                Log.Debug("Failed to get response from msiexec");
                UpdateTextForInstallFailed(installer);
            }
        }

        /// <summary>
        /// The failure text ends with the downloaded installer's full path. The cursor reset goes
        /// through the GUI dispatcher because this is reached from the download continuation, not
        /// the UI thread.
        /// </summary>
        private void UpdateTextForInstallFailed(FileInfo downloadedInstaller)
        {
            _updateClientFailed = true;
            UpdateFailedText = Resources.DownloadNewInstallerFailed + downloadedInstaller.FullName;
            Notify(() => UpdateFailedText);
            Notify(() => ClientUpdateAvailable);
            var updateCursor = new GuiOperation(
                () =>
                {
                    if (Cursors.Arrow != null)
                    {
                        if (Mouse.OverrideCursor != Cursors.Arrow)
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;
                        }
                    }
                });
            InvokeInGuiDispatcher(updateCursor);
        }

        #endregion
    }
}

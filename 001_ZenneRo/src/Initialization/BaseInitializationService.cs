/*
 * Runs the application start-up and user sign-in steps that every configuration shares, and leaves
 * the concrete work to subclasses through ApplicationInitAsync and UserInitAsync. ApplicationInit
 * blocks while the subclass's application init runs as a task, and, when a notifier is given, an
 * update check runs beside it as a second task. It then marks the application initialized or
 * reports the first failure. The running flags raise change events only on real transitions.
 * UserInit runs the subclass's user init and then persists the credential.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Bravaza.Model.Database;
using Bravaza.Model.VersionCheck;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using log4net;
using ZenneRo.Properties;
using ZenneRo.ViewModels;

namespace ZenneRo.Initialization
{
    /// <summary>
    ///   Contains common application logic required for initialization and initialization of services,
    ///   not depending on the concrete application configuration.
    /// </summary>
    public abstract class BaseInitializationService : IInitializationService
    {
        private IVersionCheck _versionCheck;
        private bool _userInitRunning;
        private bool _initAppRunning;
        private bool _appInitialized;
        private ILog _logger;

        public event ProgressChangedEventHandler DownloadProgressChanged;
        public event PropertyChangedEventHandler ApplicationInitializationChanged;
        public event ExceptionEventHandler ApplicationInitializationError;
        public event PropertyChangedEventHandler UserInitializationChanged;

        public UserCredential AvailableUsername
        {
            get { return GetKnownUsername(); }
        }

        public bool IsApplicationInitialized
        {
            get { return _appInitialized; }
        }

        public bool IsAppInitRunning
        {
            get { return _initAppRunning; }
            private set
            {
                // Setting the same value again raises no event, so subscribers see only
                // transitions. Copying the handler to a local before the null check keeps a
                // concurrent unsubscribe from leaving a null delegate to invoke.
                if (value == _initAppRunning) return;
                _initAppRunning = value;
                var applicationInitializationChanged = ApplicationInitializationChanged;
                if (applicationInitializationChanged != null) applicationInitializationChanged(this, new PropertyChangedEventArgs("IsAppInitRunning"));
            }
        }

        public bool IsUserInitRunning
        {
            get { return _userInitRunning; }
            set
            {
                if (value == _userInitRunning) return;
                _userInitRunning = value;
                var userInitializationChanged = UserInitializationChanged;
                if (userInitializationChanged != null) userInitializationChanged(this, new PropertyChangedEventArgs("IsUserInitRunning"));
            }
        }

        public IVersionCheck VersionCheckService
        {
            // Fetched from VersionCheck.GetInstance once and cached; a null result is fetched
            // again on the next read.
            get { return _versionCheck ?? (_versionCheck = VersionCheck.GetInstance()); }
        }

        protected ILog Log
        {
            // The logger is named after the runtime type, so entries from a subclass carry the
            // subclass name.
            get { return _logger ?? (_logger = LogManager.GetLogger(GetType())); }
        }

        public static UserCredential GetKnownUsername()
        {
            // Reads the persisted credential from BravazaConfiguration on every call; UserInit
            // writes it there after user init returns.
            return BravazaConfiguration.PersistedUsername;
        }

        public void ApplicationInit(IVersionUpdateNotification versionUpdateNotification)
        {
            IsAppInitRunning = true;

            // Without a notifier only the subclass init runs; with one, the update check runs in
            // parallel, so a failure in either task fails the whole call.
            var tasks = versionUpdateNotification == null
                            ? new[] { Task.Factory.StartNew(ApplicationInitAsync) }
                            : new[]
                                  {
                                      Task.Factory.StartNew(ApplicationInitAsync),
                                      Task.Factory.StartNew(() => CheckUpdate(versionUpdateNotification))
                                  };

            try
            {
                // Blocks until every task ends, even when one faults early, then throws one
                // AggregateException holding each failure.
                Task.WaitAll(tasks);
            }
            catch (AggregateException ae)
            {
                Log.WarnFormat("Failed during application init with exceptions");
                foreach (var ex in ae.Flatten().InnerExceptions)
                {
                    Log.WarnFormat("ApplicationInit exception: {0}\n{1}", ex.Message, ex.StackTrace);
                }
                // Rethrowing the inner exception replaces its original stack trace, which is why
                // the traces are logged first. Init is no longer running, so it can be tried again.
                IsAppInitRunning = false;
                var applicationInitializationError = ApplicationInitializationError;
                if (applicationInitializationError != null) applicationInitializationError(this, ae.InnerExceptions[0]);
                throw ae.InnerExceptions[0];
            }

            // Reached only when every task succeeded; after a failure IsApplicationInitialized
            // stays false.
            AppInitCompleted(this, null);
        }


        public void UserInit(UserInfoVM userVm, UserCredential userCredential)
        {
            // User init runs first, so if it throws, the credential is never stored.
            UserInitAsync(userVm, userCredential);
            BravazaConfiguration.StoreCredential(userCredential);
        }


        protected abstract void ApplicationInitAsync();

        protected virtual void CheckUpdate(IVersionUpdateNotification updateNotification)
        {
            var checkForUpdates = Settings.Default.checkForUpdates;
            // Notifies only when the checkForUpdates setting is on and the version service reports
            // an update; the notification carries that service's version information.
            if (checkForUpdates && VersionCheckService != null && VersionCheckService.UpdateExists)
            {
                updateNotification.NotifyUpdate(VersionCheckService.UpdateVersionInformation);
            }
            else
            {
                if (Log.IsInfoEnabled) Log.InfoFormat("No new version. CheckForUpdates switch is: {0}", checkForUpdates);
            }
        }

        protected abstract void UserInitAsync(UserInfoVM userVm, UserCredential userCredential);

        /// <summary>
        /// Has a RunWorkerCompleted handler signature but is called directly with null arguments;
        /// clearing the running flag raises ApplicationInitializationChanged before _appInitialized
        /// is set.
        /// </summary>
        private void AppInitCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsAppInitRunning = false;
            _appInitialized = true;
        }

        public abstract event ProgressChangedEventHandler AppInitProgressChanged;
        public abstract event ProgressChangedEventHandler UserInitProgressChanged;

        /// <summary>
        /// Lets code outside this class raise DownloadProgressChanged; nothing happens when no
        /// handler is attached.
        /// </summary>
        public void InvokeDownloadProgressChanged(ProgressChangedEventArgs e)
        {
            var downloadProgressChanged = DownloadProgressChanged;
            if (downloadProgressChanged != null) downloadProgressChanged(this, e);
        }
    }
}

using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Bravaza.Model;
using Bravaza.Model.Filesystem;
using Bravaza.Services;
using log4net;
using ZenneRo.Initialization;
using ZenneRo.Properties;
using ZenneRo.ViewModels;

namespace ZenneRo
{
    /// <summary>
    /// The program's start after App: application init once, the wizard or the sign-in with the
    /// remembered credential, then the main window, the work folder's lock and the synchronizer.
    /// </summary>
    public static class AppBootstrapper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AppBootstrapper));

        private static FirstTimeVM _firstTimeVM;
        private static MainWindow _mainWindow;
        private static Synchronizer _synchronizer;

        /// <summary>
        /// The first wizard page; it holds the application init.
        /// </summary>
        public static FirstTimeVM FirstTimeVM
        {
            get { return _firstTimeVM ?? (_firstTimeVM = new FirstTimeVM()); }
        }

        /// <summary>
        /// True when the encrypted folder is not the signed-in user's: it holds a verify file
        /// naming another user. A folder without one is marked as the user's.
        /// </summary>
        internal static bool VerifyEncryptedAreaAccess(out FailedLoginAttempt? attempt)
        {
            var context = BravazaAppContextFactory.AppContext;
            var verifyFile = Path.Combine(context.LocalFsProvider.EncryptedDirectory.FullName, Filenames.VerifyDotBravaza);
            var userGuid = context.CurrentUser.Guid.ToString();
            if (!File.Exists(verifyFile))
            {
                File.WriteAllText(verifyFile, userGuid);
            }

            if (File.ReadAllText(verifyFile).Trim() == userGuid)
            {
                attempt = null;
                return false;
            }

            Log.WarnFormat("The encrypted folder {0} belongs to another user", context.LocalFsProvider.EncryptedDirectory.FullName);
            attempt = new FailedLoginAttempt
            {
                ShowErrorInMessageBox = true,
                ErrorMessage = Resources.LoginVmVerifyUserKeyBravazaFileFailed,
                MessageBoxTitle = Resources.LoginVmVerifyUserKeyBravazaFileTitle
            };
            return true;
        }

        /// <summary>
        /// The wizard's first page, or null when the remembered credential signs in and the cloud
        /// folder is ready. Without a remembered password the application init runs in the
        /// background while the first page shows; a failed init or an announced update shows the
        /// first page too, and a failed sign-in the sign-in page with its reason.
        /// </summary>
        private static InitWizardBaseVM GetFirstPage()
        {
            var credential = BaseInitializationService.GetKnownUsername();
            if (credential == null || credential.SecurePassword == null)
            {
                Task.Factory.StartNew(FirstTimeVM.InitializeBravaza);
                return FirstTimeVM;
            }

            FirstTimeVM.InitializeBravaza();
            if (!FirstTimeVM.InitService.IsApplicationInitialized || FirstTimeVM.UpdateAvailable)
            {
                return FirstTimeVM;
            }

            var login = new LoginVM(true) { Username = credential.DecryptedUsername };
            login.SetPassword(credential.SecurePassword);
            var failed = login.LogOn(login.Username, login.Password, null);
            if (failed != null)
            {
                login.FeedbackText = failed.Value.ErrorMessage;
                return login;
            }

            var next = ChooseCloudServiceVM.GetDropboxOrFinishedVM();
            if (!(next is BravazaReadyVM))
            {
                return next;
            }

            BravazaAppContextFactory.AppContext.LocalFsProvider.Initialize();
            return null;
        }

        /// <summary>
        /// Runs on the UI thread. Returns the shown main window, or null when the wizard was closed
        /// before it finished.
        /// </summary>
        internal static MainWindow Run()
        {
            var firstPage = GetFirstPage();
            if (firstPage != null && new StartupNavWindow(firstPage).ShowDialog() != true)
            {
                return null;
            }

            var context = BravazaAppContextFactory.AppContext;
            var workFolder = context.BravazaPathSafe;
            App.WatchWorkFolder(workFolder);

            _mainWindow = new MainWindow();
            _mainWindow.UserWantToShare += UserWantToShare;
            _mainWindow.WorkFolderChanging += WorkFolderChanging;
            _mainWindow.WorkFolderChanged += WorkFolderChanged;
            _mainWindow.BeforeUnlinking += BeforeUnlinking;
            // Sync starts once the tray icon is set up, as its progress animates the icon.
            _mainWindow.Loaded += (sender, args) => StartSynchronizer();
            ConnectionMonitorFactory.ConnectionMonitor.OnlineStatusChanged += OnlineStatusChanged;
            Application.Current.MainWindow = _mainWindow;
            _mainWindow.Show();
            FolderLock.Lock();
            return _mainWindow;
        }

        /// <summary>
        /// Stops sync and starts it again on the work folder the context now names.
        /// </summary>
        public static void ReinitializeBravazaFolder()
        {
            DisposeSynchronizer();

            var workFolder = BravazaAppContextFactory.AppContext.BravazaPathSafe;
            FolderLock.Lock();
            App.WatchWorkFolder(workFolder);
            StartSynchronizer();
        }

        /// <summary>
        /// Called when the program exits: sync stops and the work folder is unlocked.
        /// </summary>
        internal static void Exit()
        {
            DisposeSynchronizer();

            FolderLock.UnLock();
        }

        /// <summary>
        /// Init blocks until the encrypted side has been scanned, so it runs off the UI thread.
        /// </summary>
        private static void StartSynchronizer()
        {
            var context = BravazaAppContextFactory.AppContext;
            if (context.LocalFsProvider == null || _synchronizer != null)
            {
                return;
            }

            var synchronizer = _synchronizer = new Synchronizer(_mainWindow.ProgressVM);
            var plainRoot = context.BravazaPath;
            var encryptedRoot = context.LocalFsProvider.EncryptedDirectory;
            Task.Factory.StartNew(() => synchronizer.Init(plainRoot, encryptedRoot))
                .ContinueWith(task => Log.Error("Failed to start synchronizing", task.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private static void UserWantToShare(object sender, ShareChosenArgs args)
        {
            if (_synchronizer == null || _synchronizer.ShareFactory == null)
            {
                return;
            }

            var folder = _mainWindow.ChooseShareFolder(BravazaAppContextFactory.AppContext.BravazaPath);
            if (folder != null)
            {
                _synchronizer.ShareFactory.CreateOrUpdateShare(folder, args.ParentWindowHandle);
            }
        }

        private static void WorkFolderChanging(object sender, EventArgs e)
        {
            if (_synchronizer != null)
            {
                _synchronizer.Stop();
            }
        }

        private static void WorkFolderChanged(object sender, WorkFolderChangedArgs args)
        {
            ReinitializeBravazaFolder();
        }

        private static void BeforeUnlinking(object sender, EventArgs e)
        {
            DisposeSynchronizer();
        }

        private static void DisposeSynchronizer()
        {
            if (_synchronizer != null)
            {
                _synchronizer.Dispose();
                _synchronizer = null;
            }
        }

        /// <summary>
        /// Raised off the UI thread.
        /// </summary>
        private static void OnlineStatusChanged(object sender, EventArgs e)
        {
            var online = ConnectionMonitorFactory.ConnectionMonitor.OnlineStatus == OnlineLevel.Online;
            App.GuiDispatcher.BeginInvoke(new Action(() =>
            {
                if (online)
                {
                    _mainWindow.NotifyConnectionOk();
                }
                else
                {
                    _mainWindow.NotifyConnectionFail();
                }
            }));
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Windows;
using Bravaza.Model;
using Bravaza.Services;

namespace ZenneRo
{
    /// <summary>
    /// The part of the start after the wizard: the main window with its events, the work folder's
    /// lock and watcher, and the synchronizer.
    /// </summary>
    public static partial class AppBootstrapper
    {
        private static MainWindow _mainWindow;
        private static Synchronizer _synchronizer;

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
            if (_synchronizer != null)
            {
                _synchronizer.Dispose();
                _synchronizer = null;
            }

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
            if (_synchronizer != null)
            {
                _synchronizer.Dispose();
                _synchronizer = null;
            }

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

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Bravaza.Model;
using Bravaza.Services.Configuration;
using log4net;
using ZenneRo.Helpers;

namespace ZenneRo
{
    /// <summary>
    /// The program's start and exit: App hands over to AppBootstrapper, and acts on ExitAndRestart
    /// when the main window closes.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(App));

        private static bool _restarting;

        public App()
        {
            // Logging is configured from the log4net section of the program's configuration.
            log4net.Config.XmlConfigurator.Configure();
            // Set before any view model is touched: BaseVM copies it once.
            GuiDispatcher = Dispatcher;
        }

        /// <summary>
        /// The dispatcher of the UI thread.
        /// </summary>
        public static Dispatcher GuiDispatcher { get; private set; }

        /// <summary>
        /// Watches the parent of the work folder.
        /// </summary>
        public static FileSystemWatcher WorkFolderWatcher { get; private set; }

        /// <summary>
        /// When set, the program starts again after the main window has closed.
        /// </summary>
        public static bool ExitAndRestart { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Log.Info("Bravaza starting.");
            var mainWindow = AppBootstrapper.Run();
            if (mainWindow == null)
            {
                Shutdown();
                return;
            }

            mainWindow.Closed += MainWindowClosed;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppBootstrapper.Exit();
            Log.Info("Bravaza exiting.");
            if (_restarting)
            {
                Process.Start(Assembly.GetEntryAssembly().Location);
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Adds the program to, or removes it from, the programs that start when the current user
        /// logs on.
        /// </summary>
        public static void SetToRunAtStartup(bool runAtStartup)
        {
            RunAtStartup.Set(runAtStartup, Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Forgets the remembered sign-in, signs the user out and starts the program again, which
        /// then opens the wizard.
        /// </summary>
        public static void UnlinkAndRestart()
        {
            Log.Info("Unlinking this computer.");
            BravazaConfiguration.RemoveAllCredentialsFromStore();
            var context = BravazaAppContextFactory.AppContext;
            context.CurrentUser.Logout();
            context.Dispose();
            ExitAndRestart = true;
            // Posted, so the options dialog that asked for it closes first.
            GuiDispatcher.BeginInvoke(new Action(Restart));
        }

        /// <summary>
        /// Points the watcher at the work folder's parent, creating it the first time. The work
        /// folder being moved or deleted outside the program is reported to the user.
        /// </summary>
        internal static void WatchWorkFolder(DirectoryInfo workFolder)
        {
            if (WorkFolderWatcher == null)
            {
                WorkFolderWatcher = new FileSystemWatcher { NotifyFilter = NotifyFilters.DirectoryName };
                WorkFolderWatcher.Renamed += WorkFolderGone;
                WorkFolderWatcher.Deleted += WorkFolderGone;
            }

            WorkFolderWatcher.EnableRaisingEvents = false;
            WorkFolderWatcher.Path = workFolder.Parent.FullName;
            WorkFolderWatcher.Filter = workFolder.Name;
            WorkFolderWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Shuts the program down; OnExit then starts it again, after sync has stopped.
        /// </summary>
        private static void Restart()
        {
            if (_restarting)
            {
                return;
            }

            _restarting = true;
            Log.Info("Bravaza restarting.");
            Current.Shutdown();
        }

        private static void MainWindowClosed(object sender, EventArgs e)
        {
            if (ExitAndRestart)
            {
                Restart();
            }
            else
            {
                Current.Shutdown();
            }
        }

        private static void WorkFolderGone(object sender, FileSystemEventArgs e)
        {
            GuiDispatcher.BeginInvoke(new Action(() =>
                MessageBox.Show(ZenneRo.Properties.Resources.WorkFolderMovedDetail, ZenneRo.Properties.Resources.WorkFolderMovedTitle, MessageBoxButton.OK, MessageBoxImage.Warning)));
        }
    }
}

using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace ZenneRo
{
    /// <summary>
    /// The program's start and exit: App hands over to AppBootstrapper, and acts on ExitAndRestart
    /// when the main window closes.
    /// </summary>
    public partial class App
    {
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
    }
}

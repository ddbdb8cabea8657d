using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using ZenneRo.Helpers;

namespace ZenneRo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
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

        /// <summary>
        /// Adds the program to, or removes it from, the programs that start when the current user
        /// logs on.
        /// </summary>
        public static void SetToRunAtStartup(bool runAtStartup)
        {
            RunAtStartup.Set(runAtStartup, Assembly.GetEntryAssembly().Location);
        }
    }
}

/*
 * Runs the hidden main window of a tray application. On load it builds the tray icon images, shows
 * a no-network dialog if offline, announces an update or a first start, then hides. Connection
 * callbacks swap the tray icon, and the progress view model's Active flag starts or stops a
 * thread-pool timer that cycles progress icons under a lock shared with StopAnimation. Menu
 * handlers open the options dialog, whose events are re-raised here, and run share and join flows
 * keyed by a salt derived from a normalized secret. Closing only hides a visible window, so exit
 * paths hide before they close.
 */
using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Resources;

using log4net;

using ZenneRo.Dialogs;
using ZenneRo.Helpers;
using ZenneRo.Properties;
using ZenneRo.ViewModels;
using Bravaza;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using ZenneRo.Notifications;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using Icon = System.Drawing.Icon;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Threading.Timer;
using Bravaza.Application.Wpf.Notifications;

namespace ZenneRo {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow {
        #region Constants

        /// <summary>
        /// Must match the number of BravazaTray-Progress-N.ico resources loaded in SetUpTrayApp;
        /// TimerTick cycles through the collection modulo this count, so a larger value would index
        /// past the loaded icons.
        /// </summary>
        private const int NumberOfProgressIcons = 4;

        /// <summary>
        /// Pack URI prefix for images in the Bravaza assembly's resources; SetUpTrayApp appends
        /// names such as BravazaTray-Progress-0.ico to it.
        /// </summary>
        private const string ImageResources = "pack://application:,,,/Bravaza;Component/Resources/Images/";

        #endregion

        /// <summary>
        /// Relative resource URIs for the idle tray icons, resolved through
        /// Application.GetResourceStream in SetUpTrayApp.
        /// </summary>
        private readonly Uri _bravazaClientOkIcon = new Uri("/Resources/Images/BravazaTray-OK.ico", UriKind.RelativeOrAbsolute);
        private readonly Uri _bravazaNoConnectionIcon = new Uri("/Resources/Images/BravazaTray-Offline.ico", UriKind.RelativeOrAbsolute);
        private readonly ProgressVM _progressVM;
        private readonly OptionsVM _optionsVM;
        private NoNetworkDialog _missingNetworkDialog;
        private OptionsWindow _optionsWindow;
        private ILog _logger;
        private Icon _okIcon;
        private Icon _noConnectionIcon;
        /// <summary>
        /// Created disabled in SetUpTrayApp and armed by StartAnimation; its callback, TimerTick,
        /// runs on a thread-pool thread rather than the UI thread.
        /// </summary>
        private Timer progressIconTimer;
        /// <summary>
        /// Counts ticks since the last start. TimerTick shows frame iconIndexCount %
        /// NumberOfProgressIcons, and StopAnimation resets it to 0 so each run starts on the first
        /// frame.
        /// </summary>
        private int iconIndexCount;
        /// <summary>
        /// True between StartAnimation and StopAnimation. Both methods return early when it already
        /// has the wanted value, so repeated calls do nothing.
        /// </summary>
        private bool progressRunning;
        /// <summary>
        /// Animation frames in order, filled once by SetUpTrayApp; also the lock object that
        /// TimerTick and StopAnimation share.
        /// </summary>
        private readonly Collection<Icon> progressIcons = new Collection<Icon>();

        /// <summary>
        /// Triggered when work folder is changing.
        /// </summary>
        public event EventHandler WorkFolderChanging;
        /// <summary>
        /// Raised with the options window as sender when that window reports a changed work folder.
        /// </summary>
        public event WorkFolderChangedHandler WorkFolderChanged;

        /// <summary>
        /// Triggered when user is about to unlink from a user.
        /// </summary>
        public event EventHandler BeforeUnlinking;

        /// <summary>
        /// Subscribes to ProgressVM.PropertyChanged so its Active flag drives the tray animation,
        /// and hooks Closing so that ordinary closes become hiding.
        /// </summary>
        public MainWindow()
        {
            Log.Debug("Starting main window.");
            InitializeComponent();
            _optionsVM = new OptionsVM();
            _progressVM = new ProgressVM(true);
            _progressVM.PropertyChanged += ProgressVMPropertyChanged;

            Closed += MainWindowClosed;
            Closing += MainWindowClosing;
            Log.Debug("Main window started.");
        }

        /// <summary>
        /// Raised by SharesClick with this window's native handle, so the receiver can parent its
        /// own UI.
        /// </summary>
        public event ShareChosenEventHandler UserWantToShare;

        public ProgressVM ProgressVM
        {
            get
            {
                return _progressVM;
            }
        }

        /// <summary>
        /// Creates the logger on first use and caches it in _logger.
        /// </summary>
        private ILog Log
        {
            get
            {
                return _logger ?? (_logger = LogManager.GetLogger(typeof(MainWindow)));
            }
        }

        private IBravazaAppContext AppContext
        {
            get
            {
                return BravazaAppContextFactory.AppContext;
            }
        }

        #region InterfaceMethods

        /// <summary>
        /// Queues the balloon on the window's dispatcher with BeginInvoke, so any thread may call
        /// this and it returns before the balloon shows; eventItem is handed to ShowBalloonTip
        /// unchanged.
        /// </summary>
        public void Notify(string heading, string detail, object eventItem = null)
        {
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                        {
                            NotifyIcon.ShowBalloonTip(heading, detail, BalloonIcon.Info, eventItem);
                        }));
        }

        /// <summary>
        /// Only swaps the icon. While the progress animation runs, the next tick replaces it, and
        /// StopAnimation later picks the icon from the current online status.
        /// </summary>
        public void NotifyConnectionFail()
        {
            NotifyIcon.Icon = _noConnectionIcon;
        }

        public void NotifyConnectionOk()
        {
            NotifyIcon.Icon = _okIcon;

            // Closes the dialog that MainWindowLoaded opened when the app started offline;
            // clearing the field makes later calls skip this step.
            if (_missingNetworkDialog != null)
            {
                _missingNetworkDialog.Close();
                _missingNetworkDialog = null;
            }
        }

        /// <summary>
        /// interval is the tick period in milliseconds, and the due time of 0 shows the first frame
        /// at once. progressRunning is set before the timer is armed so the first tick sees it
        /// true. Example: 600 ms over 4 frames gives one full cycle every 2400 ms.
        /// </summary>
        internal void StartAnimation(int interval)
        {
            if (progressRunning)
                return;

            if (progressIcons == null)
                throw new ApplicationException("Animation icons not set");

            progressRunning = true;
            progressIconTimer.Change(0, interval);
        }

        /// <summary>
        /// Stops the timer, resets the frame counter and restores the OK or offline icon according
        /// to the connection monitor's current online status.
        /// </summary>
        internal void StopAnimation()
        {
            if (!progressRunning)
                return;

            // Change(-1, -1) disables the timer; a tick already queued can still run, but it
            // checks progressRunning under the same lock before touching the icon.
            lock (progressIcons)
            {
                progressIconTimer.Change(-1, -1);
                progressRunning = false;
                iconIndexCount = 0;
                NotifyIcon.Icon = ConnectionMonitorFactory.ConnectionMonitor.OnlineStatus == OnlineLevel.Online ? _okIcon : _noConnectionIcon;
            }
        }

        #endregion

        /// <summary>
        /// Timer callback on a thread-pool thread. Example: iconIndexCount 0, 1, 2, 3, 4, 5 shows
        /// frames 0, 1, 2, 3, 0, 1; the count keeps growing until StopAnimation resets it.
        /// </summary>
        void TimerTick(object state)
        {
            lock (progressIcons)
            {
                if (progressRunning)
                {
                    NotifyIcon.Icon = progressIcons[iconIndexCount % NumberOfProgressIcons];
                    iconIndexCount++;
                }
            }
        }

        /// <summary>
        /// Reacts only to Active. True starts the animation at 600 ms per frame, which is ignored
        /// if it is already running; false stops it only when it is running.
        /// </summary>
        void ProgressVMPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active")
            {
                if (_progressVM.Active)
                {
                    StartAnimation(600);
                }
                else if (!_progressVM.Active && progressRunning)
                {
                    StopAnimation();
                }
            }
        }

        /// <summary>
        /// Needs the window's presentation source, so MainWindowLoaded calls it;
        /// PresentationSource.FromVisual returns null before the window is shown. Any failure jumps
        /// to the catch, which keeps the icons loaded so far and shows the error text in a message
        /// box.
        /// </summary>
        private void SetUpTrayApp()
        {
            try
            {
                NotifyIcon.TrayMouseDoubleClick += OpenBravazaFolderClick;
                NotifyIcon.TrayBalloonTipClicked += BalloonClick;

                progressIconTimer = new Timer(TimerTick, null, -1, -1);
                // M11 is the horizontal device scale factor. 96 DPI gives 1.0 and 16×16 icons, 120
                // DPI gives 1.25 and still 16×16, and 144 DPI gives 1.5 and 32×32.
                var scale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
                var systemSize = scale >= 1.5 ? new System.Drawing.Size(32, 32) : new System.Drawing.Size(16, 16);

                StreamResourceInfo resource = Application.GetResourceStream(_bravazaClientOkIcon);
                // A missing resource yields a null stream, which using accepts; whatever the Icon
                // constructor then throws reaches the catch below.
                using (Stream stream = resource == null ? null : resource.Stream)
                    _okIcon = new Icon(stream, systemSize);
                // The OK icon is shown at once. The offline icon is only loaded here and is
                // applied later by NotifyConnectionFail or StopAnimation.
                NotifyIcon.Icon = _okIcon;

                resource = Application.GetResourceStream(_bravazaNoConnectionIcon);
                using (Stream stream = resource == null ? null : resource.Stream)
                    _noConnectionIcon = new Icon(stream, systemSize);

                // Loads frames BravazaTray-Progress-0.ico through -3.ico in order, so each list
                // position equals its frame number.
                for (int i = 0; i < NumberOfProgressIcons; i++)
                {
                    var uri = new Uri(ImageResources + "BravazaTray-Progress-" + i + ".ico",
                                      UriKind.RelativeOrAbsolute);
                    resource = Application.GetResourceStream(uri);
                    using (Stream stream = resource == null ? null : resource.Stream)
                        progressIcons.Add(new Icon(stream, systemSize));
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this, String.Format(Properties.Resources.MainWindowSettingUpFailure, e.Message));
            }
        }

        private void OpenWorkFolderClick(object sender, EventArgs e)
        {
            // The /e switch opens Explorer with the folder tree pane showing the Bravaza folder.
            Process.Start("explorer.exe", string.Format("/e,{0}", BravazaAppContextFactory.AppContext.BravazaPath));
        }

        /// <summary>
        /// Adapter with the routed-event signature that TrayMouseDoubleClick needs; it forwards to
        /// OpenWorkFolderClick.
        /// </summary>
        private void OpenBravazaFolderClick(object sender, RoutedEventArgs e)
        {
            OpenWorkFolderClick(sender, e);
        }

        /// <summary>
        /// Cancels the close and hides while the window is visible. Once hidden, the close goes
        /// through, which is why ExitClick and MainWindowLoaded call Hide before Close.
        /// </summary>
        private void MainWindowClosing(object sender, CancelEventArgs e)
        {
            //normal closing not allowed - just hide
            if (IsVisible)
            {
                Hide();
                e.Cancel = true;
                Log.Debug("Main window NOT closing - just hiding.");
            }
        }

        private void MainWindowClosed(object sender, EventArgs e)
        {
            Log.Info("Main window closed.");
            // Disposing the tray icon removes it from the notification area. This runs only for a
            // close that Closing did not cancel.
            NotifyIcon.Dispose();
        }

        private void FeedbackClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.bravaza.example/link/feedback");
        }

        private void AboutClick(object sender, RoutedEventArgs e)
        {
            string version = GetCurrentProductVersion();
            string copyright = GetCopyrightString();
            var about = new AboutWindow(version, copyright);
            about.ShowDialog();
        }

        private string GetCopyrightString()
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            return attributes.Length == 0 ? String.Empty : ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }

        private string GetCurrentProductVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion;
        }

        private void OpenOptionsClick(object sender, RoutedEventArgs e)
        {
            ShowOptionsWindow();
        }

        private void ExitClick(object sender, RoutedEventArgs e)
        {
            // Hiding first makes IsVisible false, so MainWindowClosing does not turn the Close
            // below into a hide.
            Hide();
            // Sync and the share window's pipe server stop before the user is signed out.
            AppBootstrapper.Exit();
            var appContext = BravazaAppContextFactory.AppContext;
            // Logout runs before the context is disposed, because it goes through the context's
            // current user.
            appContext.CurrentUser.Logout();
            appContext.Dispose();
            BrowserForm.Shutdown();
            // Close raises Closed, which disposes the tray icon; Shutdown then ends the
            // application.
            Close();
            Application.Current.Shutdown();
        }

        private void BalloonClick(object sender, RoutedEventArgs e)
        {
            ShowOptionsWindow();
        }

        private void ShowOptionsWindow()
        {
            // ShowDialog keeps pumping messages, so a second request, such as a balloon click, can
            // arrive while the dialog is open; that request only focuses the open dialog.
            if (_optionsWindow != null && _optionsWindow.IsVisible)
            {
                _optionsWindow.Focus();
                return;
            }

            try
            {
                _optionsWindow = new OptionsWindow(_optionsVM);

                _optionsWindow.WorkFolderChanged += OptionsWindowWorkFolderChanged;
                _optionsWindow.BeforeUnlinking += OptionsWindowUnlinking;
                _optionsWindow.WorkFolderChanging += OptionsWindowWorkFolderChanging;

                // Blocks until the dialog closes, and only then does the code below run.
                _optionsWindow.ShowDialog();
                // The options dialog may store a new folder in the current user's registry. If it
                // differs from the context's path, the context is updated and the folder
                // reinitialized.
                var folder = Bravaza.Model.Filesystem.ExtensionMethods.GetBravazaPath(Microsoft.Win32.Registry.CurrentUser);
                var appContext = BravazaAppContextFactory.AppContext;
                if (folder != null && !appContext.BravazaPath.FullName.Equals(folder.FullName))
                {
                    appContext.BravazaPath = folder;
                    AppBootstrapper.ReinitializeBravazaFolder();
                }

                // We want to exit this app and open a new Bravaza app when user has been disconnected
                if (!_optionsWindow.DialogResult.GetValueOrDefault(true))
                {
                    // A DialogResult of false requests the restart. Null, from closing without a
                    // result, counts as true and keeps the app running.
                    App.ExitAndRestart = true;
                    Close();
                }
            }
            finally
            {
                // Unsubscribes and clears the field whether the dialog closed normally or threw,
                // so the next call builds a fresh dialog.
                if (_optionsWindow != null)
                {
                    _optionsWindow.WorkFolderChanged -= OptionsWindowWorkFolderChanged;
                    _optionsWindow.BeforeUnlinking -= OptionsWindowUnlinking;
                    _optionsWindow.WorkFolderChanging -= OptionsWindowWorkFolderChanging;
                    _optionsWindow = null;
                }
            }
        }

        private void OptionsWindowWorkFolderChanging(object sender, EventArgs e)
        {
            // Copies the delegate to a local so the null check and the call see the same
            // subscribers even if one unsubscribes in between; the options window stays the
            // sender.
            var handler = WorkFolderChanging;
            if (handler != null)
                handler(sender, e);
        }

        private void OptionsWindowUnlinking(object sender, EventArgs e)
        {
            var handler = BeforeUnlinking;
            if(handler != null)
                handler(sender, e);
        }

        private void OptionsWindowWorkFolderChanged(object sender, WorkFolderChangedArgs args)
        {
            var handler = WorkFolderChanged;
            if (handler != null)
                handler(sender, args);
        }

        private void SharesClick(object sender, RoutedEventArgs e)
        {
            // GetIWin32Window wraps this WPF window for native APIs, and its handle goes to
            // subscribers in ShareChosenArgs.
            ShareChosenEventHandler handler = UserWantToShare;
            if (handler != null)
                handler(sender, new ShareChosenArgs(this.GetIWin32Window().Handle));
        }

        private void ChecksumClick(object sender, RoutedEventArgs e)
        {
            // The checksum dialog works on the current root folder from the app context.
            var dialog = new ChecksumDialog(BravazaAppContextFactory.AppContext.BravazaPath);
            dialog.ShowDialog();
        }

        private void ShareWithAnyoneClick(object sender, RoutedEventArgs e)
        {
            var dialog = new ShareWithAnyoneDialog();
            dialog.ShowDialog();

            // DialogResult is a nullable bool, so only an explicit true goes on.
            if (dialog.DialogResult == true)
            {
                string wantedPath = dialog._folderBox.Text;
                // The typed path is taken relative to the Bravaza root; an absolute path makes
                // Path.Combine return it unchanged.
                DirectoryInfo folderPath = new DirectoryInfo(Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, wantedPath));
                // Existence is checked on disk first. The database lookup below uses the typed
                // relative path, not the combined one.
                if (!folderPath.Exists)
                {
                    MessageBox.Show("Folder does not exist!");
                    return;
                }

                IFolder folder = null;
                DBConnection dbconn = null;
                // The connection is ended in finally, so EndConnection runs even when GetItem
                // throws or the connection cannot be created.
                try
                {
                    if (!LocalDB.Instance.CreateConnection(out dbconn, false))
                        throw new UnableToCreateConnectionException();
                    folder = LocalDB.Instance.GetItem(dbconn, wantedPath) as IFolder;
                }
                finally
                {
                    LocalDB.Instance.EndConnection(dbconn);
                }

                if (folder == null)
                {
                    MessageBox.Show("Path is not an Bravaza folder");
                    return;
                }

                // Only the root of a store that the current user owns may be shared.
                if (!folder.IsStoreRoot() || !folder.IsCurrentUserOwner)
                {
                    MessageBox.Show(String.Format("{0} is not a folder shared by you", wantedPath));
                    return;
                }

                // Normalizing makes the owner's and the joiner's keys match: "Ab Cd " becomes
                // "abcd". JoinStoreClick does the same, so both sides compute the same SHA-1 salt.
                string secret = dialog.SecretString.Replace(" ", String.Empty).Trim().ToLower();
                // calcutate salt
                var salt = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(secret));
                
                var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(folder.StoreGuid, false);
                var storeSecrets = store.CreateSecrets(Encoding.ASCII.GetBytes(secret));

                // The salt is sent as Base64, a 28-character string for the 20-byte SHA-1 hash,
                // and acts as the lookup key that Store.GetSecrets uses in JoinStoreClick.
                if (store.AddSecrets(Convert.ToBase64String(salt), storeSecrets))
                {
                    MessageBox.Show("Secret key: " + dialog.SecretString);
                }
                else
                    MessageBox.Show("Couldn't share store. Server doesn't respond, please try later.");

                // The key is copied as the user typed it, with spaces and case kept;
                // JoinStoreClick normalizes it again.
                Clipboard.SetText(dialog.SecretString);
            }
        }

        private void JoinStoreClick(object sender, RoutedEventArgs e)
        {
            var dialog = new JoinStoreDialog();
            dialog.ShowDialog();

            // A null or empty key does nothing.
            if (dialog.DialogResult == true && !string.IsNullOrEmpty(dialog.ReceivedKey))
            {
                string secret = dialog.ReceivedKey.Replace(" ", String.Empty).Trim().ToLower();
                // ASCII encoding turns characters outside ASCII into '?', as it does when sharing,
                // so such keys still hash the same on both sides.
                var key = Encoding.ASCII.GetBytes(secret);
                var salt = SHA1.Create().ComputeHash(key);

                try
                {
                    var saltString = Convert.ToBase64String(salt);
                    var storeSecrets = Store.GetSecrets(saltString);
                    // A null or empty result ends the flow with a message. Otherwise the count and
                    // the first store GUID are shown and logged.
                    if (storeSecrets != null && storeSecrets.Count > 0)
                    {
                        string message = String.Format("Received {0} secrets. StoreGuid: {1}", storeSecrets.Count,
                          storeSecrets[0].StoreGuid);
                        MessageBox.Show(message);
                        Log.Debug(message);
                    }
                    else
                    {
                        MessageBox.Show("return no secrets!");
                        Log.DebugFormat("No secrets returned!");
                        return;
                    }

                    // Make signature of hashed salt using the private key
                    var cryptoService =
                        RSACryptoService.CreateFromKeyContainer(storeSecrets.Last().KeyContainer,
                                                                secret);
                    // These bytes are the UTF-8 form of the same Base64 salt string sent to
                    // GetSecrets, so the signature covers the SHA-1 hash of that string.
                    Byte[] base64Salt = Encoding.UTF8.GetBytes(Convert.ToBase64String(SHA1.Create().ComputeHash(key)));
                    var signature = cryptoService.Sign(SHA1.Create().ComputeHash(base64Salt));

                    // Make request
                    var store = Store.JoinStore(storeSecrets[0].StoreGuid, secret, key, signature, storeSecrets);
                    MessageBox.Show(
                      String.Format("Congratulations: You have joined the store {0} owned by {1} ", store.ContentPath,
                                    ((IIndividual)UserFactory.Instance.GetUserByGuid(store.OwnerGuid)).Name));
                }
                catch (FaultException fe)
                {
                    // Only FaultException is caught. The AlreadyRequested code gets its own
                    // message, other codes are shown by number, and other exceptions pass up to
                    // the caller.
                    if (fe.Code == FaultException.AlreadyRequested)
                    {
                        MessageBox.Show("This secret is already used!");
                    }
                    else
                    {
                        MessageBox.Show(String.Format("Error fetching secrets: Code {0}", fe.Code));
                    }
                }
            }

        }

        /// <summary>
        /// Returns null when the user cancels. The browser is rooted at the desktop so any folder
        /// can be picked, starts at bravazaRoot and is owned by this window.
        /// </summary>
        internal DirectoryInfo ChooseShareFolder(DirectoryInfo bravazaRoot)
        {
            DirectoryInfo result = null;
            using (var folderBrowser = new FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.Desktop,
                Description = Properties.Resources.SharingChooseFolderDesc,
                SelectedPath = bravazaRoot.FullName,
                ShowNewFolderButton = false
            })
            {
                if (folderBrowser.ShowDialog(this.GetIWin32Window()) == System.Windows.Forms.DialogResult.OK)
                {
                    result = new DirectoryInfo(folderBrowser.SelectedPath);
                }
            }
            return result;
        }

        private void MainWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Runs first so the tray icon exists before any notification or dialog below.
            SetUpTrayApp();

            // Started without a connection: the dialog stays until NotifyConnectionOk closes it.
            if (ConnectionMonitorFactory.ConnectionMonitor.OnlineStatus != OnlineLevel.Online)
            {
                _missingNetworkDialog = new NoNetworkDialog(new ExceptionDataContext
                {
                    Title = Properties.Resources.LoginVmNetworkErrorTitle,
                    Heading = Properties.Resources.LoginVmServerErrorHeading,
                    DetailedMessage = Properties.Resources.SignUpCommunicationError
                });
                _missingNetworkDialog.Show();
            }

            // Called before the setup check, so after an update only the update balloon shows and
            // not the welcome one.
            var isNewVersion = NotifyIfNewVersion();

            var setupFinished = Bravaza.Model.BravazaAppContextFactory.AppContext.Configuration.GetProperty("/userconfig/setupfinished");
            // The flag is present only on the first start after setup, and removing and saving it
            // makes the welcome show once.
            if (setupFinished != null)
            {
                if (!isNewVersion)
                    // welcome message
                    Notify(Properties.Resources.MainWindowNotifyTitle, Properties.Resources.MainWindowNotifyAppStartup);

                // Remove the setup finished flag.
                Bravaza.Model.BravazaAppContextFactory.AppContext.Configuration.RemoveProperty("/userconfig/setupfinished");
                Bravaza.Model.BravazaAppContextFactory.AppContext.Configuration.Save();
            }

            // Without a local file-system provider the window closes; hiding first lets the close
            // get past MainWindowClosing.
            if (BravazaAppContextFactory.AppContext.LocalFsProvider == null)
            {
                Hide();
                Close();
                return;
            }

            // From here the window lives only as the tray icon, and Topmost is cleared for any
            // later showing.
            Hide();
            Topmost = false;
        }

        /// <summary>
        /// Saves the running version whenever it changes and returns true only when a stored
        /// version existed and differed. Example: stored null gives a save, no balloon and false;
        /// stored 1.2 with current 1.3 gives a save, a balloon and true; equal versions do nothing.
        /// </summary>
        private bool NotifyIfNewVersion()
        {
            var configuration = BravazaAppContextFactory.AppContext.Configuration;
            string lastRunVersion = configuration.GetString("/deviceconfig/currentversion");
            string currentVersion = GetCurrentProductVersion();
            bool result = false;
            // remember the current running client version
            if (lastRunVersion == null || !lastRunVersion.Equals(currentVersion))
            {
                configuration.SetProperty("/deviceconfig/currentversion", currentVersion);
                configuration.Save();
            }

            // let us know if this client has got updated...
            if (lastRunVersion != null && !lastRunVersion.Equals(currentVersion))
            {
                Notify(Properties.Resources.BravazaWasUpdated, String.Format(Properties.Resources.NowRunningVersion, currentVersion));
                result = true;
            }
            return result;
        }

        private void HelpAndSupportClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.bravaza.example/support/windows");
        }

        public delegate void ShareChosenEventHandler(object sender, ShareChosenArgs args);
    }

    /// <summary>
    /// Carries the native handle of the window that should own the share UI.
    /// </summary>
    public class ShareChosenArgs
    {
        public ShareChosenArgs(IntPtr parentWindowHandle)
        {
            ParentWindowHandle = parentWindowHandle;
        }

        public IntPtr ParentWindowHandle { get; set; }
    }
}

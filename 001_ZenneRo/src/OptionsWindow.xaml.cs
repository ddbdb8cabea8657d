/*
 * Runs the options window, which moves the work folder to a new place, unlinks the account and
 * restarts, or changes the password. A folder move unlocks the folder, pauses the folder watcher
 * and raises WorkFolderChanging. It then retries the move after each IOException until it succeeds
 * or the wait dialog is cancelled, raises WorkFolderChanged, locks the folder again and turns the
 * watcher back on. A password change runs in stages across threads: a background login checks the
 * current password, its continuation reports errors or hands the new-password dialog to the GUI
 * dispatcher, and the new certificate is then uploaded and stored. _currentPassword carries the
 * verified password from the first stage to the last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZenneRo.Dialogs;
using ZenneRo.Properties;
using ZenneRo.View;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Filesystem.Native;
using Bravaza.Model.UserContact;
using ZenneRo.ViewModels;
using Bravaza.Providers;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using log4net;
using System.Windows.Controls;
using ZenneRo.UserControls;
using WF = System.Windows.Forms;

namespace ZenneRo
{
    /// <summary>
    /// Passed to WorkFolderChanged handlers. After a successful move it holds the old and new
    /// folder and whether the move changed volume. When a move fails, is refused or is cancelled,
    /// both folders are the old folder and VolumeChanged is false.
    /// </summary>
    public class WorkFolderChangedArgs
    {
        public WorkFolderChangedArgs(DirectoryInfo oldFolder, DirectoryInfo newFolder, bool volumeChanged)
        {
            OldFolder = oldFolder;
            NewFolder = newFolder;
            VolumeChanged = volumeChanged;
        }
        /// <summary>
        /// Unlike the other two properties, this one has a public setter, so a handler can replace
        /// it after construction.
        /// </summary>
        public DirectoryInfo OldFolder
        {
            get;
            set;
        }
        public DirectoryInfo NewFolder
        {
            get;
            private set;
        }
        public bool VolumeChanged
        {
            get;
            private set;
        }
    }

    public partial class OptionsWindow : Window
    {
        /// <summary>
        /// View model, set as DataContext on Loaded. Its IsDirty flag is raised by browsing for a
        /// folder and cleared by Apply.
        /// </summary>
        private readonly OptionsVM _dc;
        private readonly WF.FolderBrowserDialog _folderBrowser = new WF.FolderBrowserDialog();

        /// <summary>
        /// Set only when the user confirms an unlink. OptionsWindowClosing reads it to choose the
        /// DialogResult.
        /// </summary>
        private bool _unlinkRequested;
        /// <summary>
        /// Reset at the start of every move and set by the wait dialog's Cancelled event. This is
        /// the only way to leave the retry loop without success or a return.
        /// </summary>
        private bool _waitCancelled;

        ILog _logger;
        /// <summary>
        /// Holds the password the user typed in the first dialog. GetNewPassword reads it later, on
        /// another thread, once the background login has accepted it.
        /// </summary>
        private SecureString _currentPassword;

        public OptionsWindow(OptionsVM optionsVM)
        {
            _dc = optionsVM;
            ContentRendered += (sender, args) => Bravaza.Model.BravazaAppContextFactory.AppContext.Analytics.NotifyAppView("OptionsWindow");

            InitializeComponent();
        }

        private ILog Log
        {
            get
            {
                // The logger is created on first use and registered under MainWindow's type, so
                // this window's entries appear under that logger.
                return _logger ?? (_logger = LogManager.GetLogger(typeof(MainWindow)));
            }
        }

        /// <summary>
        /// Raised once per move attempt, after the lock is released and the watcher paused, and
        /// before any file is touched.
        /// </summary>
        public event EventHandler WorkFolderChanging;

        public event EventHandler BeforeUnlinking;
        /// <summary>
        /// Raised once per move that gets past the first ordinal check. It carries the new folder
        /// on success, or the old folder twice otherwise.
        /// </summary>
        public event WorkFolderChangedHandler WorkFolderChanged;

        private string FeedbackText
        {
            get;
            set;
        }

        private bool IsBusy
        {
            get;
            set;
        }

        private bool HasFeedback
        {
            get;
            set;
        }

        /// <summary>
        /// Only fills the text box and marks the view model dirty; nothing moves until OK or Apply.
        /// Example: picking "D:\Data" proposes "D:\Data\Bravaza".
        /// </summary>
        private void WorkBrowserClick(object sender, RoutedEventArgs e)
        {
            _folderBrowser.ShowNewFolderButton = true;
            if (_folderBrowser.ShowDialog() == WF.DialogResult.OK)
            {
                // The chosen parent always gets a "Bravaza" subfolder. If one already exists the
                // choice is refused, so existing content is never merged.
                var path = Path.Combine(_folderBrowser.SelectedPath, "Bravaza");

                if (Directory.Exists(path))
                {
                    MessageBox.Show(this, Properties.Resources.OptionsWindowMoveWorkFolderBravazaExists);
                    return;
                }

                workFolder.Text = path;

                _dc.IsDirty = true;
                
            }
        }

        /// <summary>
        /// Closes whether or not the move succeeded. Any failure has already reset the text box in
        /// MoveWorkFolder.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MoveWorkFolder();
            Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            Close();
        }

        /// <summary>
        /// Clears the dirty flag after the attempt, whatever its outcome.
        /// </summary>
        private void ApplyButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MoveWorkFolder();
            _dc.IsDirty = false;
        }

        /// <summary>
        /// An unchanged path, compared ordinally, returns before the unlock, the watcher pause and
        /// the events. Those three steps run before the try block, so the finally block only covers
        /// what follows them.
        /// </summary>
        private void MoveWorkFolder()
        {
            if (BravazaAppContextFactory.AppContext.BravazaPath.FullName.Equals(workFolder.Text, StringComparison.Ordinal))
            {
                return;
            }

            // The folder lock is released so the folder can be moved. The finally block always
            // locks it again, including after the early returns inside the loop.
            FolderLock.UnLock();

            // Watcher events stay off for the whole move. The finally block points the watcher at
            // the parent of whichever folder ends up current and turns it back on.
            App.WorkFolderWatcher.EnableRaisingEvents =  false;

            // Captured before BravazaPath is reassigned, so it still names the source for the
            // events, the text-box rollback and the deletion.
            DirectoryInfo oldFolder = BravazaAppContextFactory.AppContext.BravazaPath;

            OnWorkFolderChanging();
            bool volumeChanged = false;

            DirectoryInfo newFolder = new DirectoryInfo(workFolder.Text);
        
            bool success = false;
            WaitForSynchToStopDialog waitDialog = null;
            try
            {
                _waitCancelled = false;
                // The loop repeats only after an IOException. Success or cancellation ends it, and
                // the returns for a refused path leave through the finally block with success
                // false.
                while (!success && !_waitCancelled)
                {
                    try
                    {
                        // Checked again inside the loop because BravazaPath is reassigned before
                        // OnWorkFolderChanged runs. This check ignores case, while the first check
                        // in this method is ordinal.
                        if (BravazaAppContextFactory.AppContext.BravazaPath.FullName.Equals(workFolder.Text, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        
                        // A folder inside the current one is refused; a sibling such as
                        // "C:\Bravaza2" is not inside "C:\Bravaza".
                        if (newFolder.IsChildOf(BravazaAppContextFactory.AppContext.BravazaPath))
                        {
                            MessageBox.Show(Properties.Resources.CannotMoveWorkFolderIntoItself);
                            return;
                        }

                        // The result is handed on as VolumeChanged in the event arguments.
                        volumeChanged = oldFolder.MoveOrCopyTo(newFolder);

                        BravazaAppContextFactory.AppContext.BravazaPath = newFolder;
                        
                        // Refresh reloads state the DirectoryInfo cached before the folder
                        // existed, so that setting the attribute acts on the moved folder.
                        newFolder.Refresh();
                        newFolder.Attributes |= FileAttributes.ReadOnly;
                        OnWorkFolderChanged(oldFolder, newFolder, volumeChanged);
                        success = true;
                    }
                    catch (IOException)
                    {
                        // The first IOException opens a modeless wait dialog; later ones reuse it.
                        // DoEvents pumps the UI message queue so the dialog's cancel can be
                        // clicked while the loop retries on this same UI thread.
                        if (waitDialog == null)
                        {
                            waitDialog = new WaitForSynchToStopDialog();
                            waitDialog.Cancelled += WaitDialogCancelled;
                            waitDialog.Show();
                        }
                        System.Windows.Forms.Application.DoEvents();
                    }
                    catch (UnableToCreateConnectionException)
                    {
                        MessageBox.Show("Error when updating local database after moving files", "System error", MessageBoxButton.OK, MessageBoxImage.Error);
                        // The files are moved and the context points at the new folder already.
                        success = true;
                    }
                }
            }
            finally
            {
                // Closes the dialog and detaches the handler so a later move starts with a fresh
                // dialog.
                if (waitDialog != null)
                {
                    waitDialog.Close();
                    waitDialog.Cancelled -= WaitDialogCancelled;
                }

                if (success)
                {
                    MessageBox.Show(this, string.Format(Properties.Resources.OptionsWindowMoveWorkFolderCompleted, newFolder.FullName), Properties.Resources.OptionsWindowMoveWorkFolderCompleteTitle,
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    // Refresh tells whether a copy left the source behind. Deletion is retried
                    // once after 300 ms; if it fails again, the folder is left in place and only a
                    // debug entry records it.
                    oldFolder.Refresh();
                    if (oldFolder.Exists)
                    {
                        try
                        {
                            oldFolder.Delete(true);
                        }
                        catch (Exception e)
                        {
                            Log.DebugFormat("Unable to delete old source folder because of exception (Trying once more): " + e);
                            try
                            {
                                Thread.Sleep(300);
                                oldFolder.Delete(true);
                            }
                            catch (Exception)
                            { 
                                Log.DebugFormat("Unable to delete source folder on second try, too. Leaving it as it is");
                            }
                        }
                    }
                }
                else
                {
                    // On failure, refusal or cancel the text box goes back to the old path, so the
                    // next Apply or OK does not attempt the move again, and the sync that
                    // WorkFolderChanging stopped starts again on the folder it had.
                    workFolder.Text = oldFolder.FullName;
                    OnWorkFolderChanged(oldFolder, oldFolder, false);
                }

                // Relocked whatever the outcome. Example: a new folder "D:\Data\Bravaza" makes the
                // watcher watch "D:\Data".
                FolderLock.Lock();
                App.WorkFolderWatcher.Path = (success ? newFolder : oldFolder).Parent.FullName;
                App.WorkFolderWatcher.EnableRaisingEvents = true;
            }
        }

        void WaitDialogCancelled(object sender, EventArgs e)
        {
            _waitCancelled = true;
        }

        private void OnWorkFolderChanging()
        {
            if ( WorkFolderChanging != null )
            {
                WorkFolderChanging.Invoke(this, new EventArgs());
            }
        }

        private void OnWorkFolderChanged(DirectoryInfo oldFolder, DirectoryInfo newFolder, bool volumeChange)
        {
            if ( WorkFolderChanged != null )
            {
                WorkFolderChanged.Invoke(this, new WorkFolderChangedArgs(oldFolder ,newFolder, volumeChange));
            }
        }

        private void OnBeforeUnlinking()
        {
            if ( BeforeUnlinking != null )
            {
                BeforeUnlinking.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// The window is topmost only until its content first renders, when
        /// OptionsWindowContentRendered clears the flag, so it opens in front without staying above
        /// other windows.
        /// </summary>
        private void OptionsWindowLoaded(object sender, RoutedEventArgs e)
        {
            workFolder.Text = Bravaza.Model.BravazaAppContextFactory.AppContext.BravazaPath.FullName;
            Topmost = true;
            DataContext = _dc;
        }

        private void OptionsWindowContentRendered(object sender, EventArgs eventArgs)
        {
            Topmost = false;
        }

        /// <summary>
        /// BeforeUnlinking is raised before UnlinkAndRestart. The flag is set before Close so that
        /// Closing reports false.
        /// </summary>
        private void UnlinkClick(object sender, RoutedEventArgs e)
        {
            if ( ConfirmUnlink() )
            {
                _unlinkRequested = true;
                OnBeforeUnlinking();
                App.UnlinkAndRestart();
                Close();
            }
        }

        private bool ConfirmUnlink()
        {
            MessageBoxResult result = MessageBox.Show(this, Properties.Resources.UnlinkText, Properties.Resources.OptionsVmUnlinkHeader, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                                  MessageBoxResult.OK);
            // Any result other than Cancel counts as confirmation.
            return result != MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Every other close, including the Cancel button, reports true.
        /// </summary>
        private void OptionsWindowClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // False after an unlink, so MainWindow restarts the program.
            DialogResult = !_unlinkRequested;
        }

        /// <summary>
        /// Only an OK result continues. The login check runs on a thread-pool task, and
        /// AskForNewPassword runs as its continuation whether the check threw or not.
        /// </summary>
        private void ChangePasswordClick(object sender, RoutedEventArgs e)
        {
            EnterCurrentPasswordDialog passwordDialog = new EnterCurrentPasswordDialog();
            bool? result = passwordDialog.ShowDialog();
            if ( result.HasValue && result.Value )
            {
                ShowProgress(true, Properties.Resources.NewPasswordVerifying);
                _currentPassword = passwordDialog.CurrentPassword;
                Task.Factory.StartNew(() => CheckCurrentPassword(passwordDialog.CurrentPassword))
                    .ContinueWith(AskForNewPassword);
            }
        }

        /// <summary>
        /// Runs off the UI thread, so it calls ShowProgress, which marshals to the GUI thread. Only
        /// a FaultException whose Code equals FaultException.SecurityException, taken from the
        /// inner exception of the task's aggregate, counts as a wrong password; any other failure
        /// gets the generic message. On success the dialog stage is sent to the GUI dispatcher.
        /// </summary>
        private void AskForNewPassword(Task task)
        {
            ShowProgress(false, string.Empty);
            if ( task.Exception != null )
            {
                Exception inner = task.Exception.InnerException;
                if (inner is FaultException && ((FaultException)inner).Code == FaultException.SecurityException )
                {
                    MessageBox.Show(Properties.Resources.WrongCurrentPassword, Properties.Resources.LoginVmWrongPassword);
                    return;
                }

                MessageBox.Show(Properties.Resources.CurrentPasswordUnableToVerify, Properties.Resources.CurrentPasswordUnknownError);
                return;
            }

            App.GuiDispatcher.Invoke(new GuiOperation(GetNewPassword), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Runs on the GUI thread, so ChangePassword blocks the window until it returns. Any
        /// exception hides the progress bar, clears the message, is logged and is reported in a
        /// message box.
        /// </summary>
        private void GetNewPassword()
        {
            try
            {
                EnterNewPasswordDialog passwordDialog = new EnterNewPasswordDialog();
                bool? result = passwordDialog.ShowDialog();
                if ( result.HasValue && result.Value )
                {
                    SecureString newPassword = passwordDialog.NewPassword;
                    ShowProgress(true, Properties.Resources.NewPasswordUpdating);
                    ChangePassword(_currentPassword, newPassword);
                    ShowProgress(false, Properties.Resources.NewPasswordChanged);
                }
            }
            catch ( Exception e )
            {
                ShowProgress(false, null);
                Log.Error("Unable to set new password because of:", e);
                MessageBox.Show(Properties.Resources.NewPasswordUnableToSet, Properties.Resources.NewPasswordUnknownError);
            }
        }

        /// <summary>
        /// A login that returns counts as acceptance; a rejection surfaces as the task's exception.
        /// </summary>
        private void CheckCurrentPassword(SecureString currentPassword)
        {
            User.PerformLogin(BravazaAppContextFactory.AppContext.CurrentUser.Name, currentPassword);
        }

        /// <summary>
        /// From another thread the update is invoked synchronously on the GUI dispatcher, so it is
        /// done before this method returns.
        /// </summary>
        private void ShowProgress(bool show, string text)
        {
            if ( App.GuiDispatcher != Dispatcher.CurrentDispatcher )
            {
                App.GuiDispatcher.Invoke(new GuiOperation(() => UpdateStatus(show, text)));
                return;
            }

            UpdateStatus(show, text);
        }

        /// <summary>
        /// Also clears any override cursor, whichever way the status changes.
        /// </summary>
        private void UpdateStatus(bool show, string text)
        {
            progressBar.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            textMessage.Text = text;
            Mouse.OverrideCursor = null;
        }
        private delegate void GuiOperation();

        /// <summary>
        /// Reads the current PFX from the app data store, opens it with the current password and
        /// re-exports the key protected by the new password. The new password's hash is uploaded
        /// with the session id. The credential is saved last, so a failure in any earlier step
        /// leaves it unchanged.
        /// </summary>
        private void ChangePassword(SecureString currentPassword, SecureString newPassword)
        {
            string userName = BravazaAppContextFactory.AppContext.CurrentUser.Name;
            byte[] currentCert = RSACryptoService.ReadPfxFromStore(BravazaConfiguration.GetAppDataDir(), userName, null);


            IAsymmetricCryptService asymmetricCryptService = AsymmetricFactory.GetAsymmetricService(currentCert, currentPassword);

            byte[] newCert = ((RSACryptoService)asymmetricCryptService).GeneratePkcs12FromRawData(newPassword);

            // The new certificate is uploaded before it is stored locally, so a failed upload leaves
            // both copies under the old password.
            UserProvider.Instance.UploadEncryptedKey(newCert, UserFactory.PasswordHash(newPassword),LoginSession.Instance.SessionId);
            RSACryptoService.StoreCertificate(BravazaConfiguration.GetAppDataDir(), null, newCert,null, userName);


            // Stay logged in after changing pass
            var cred = new UserCredential
                       {
                           StoreUsername = true,
                           StorePassword = true,
                           ApplicationSeed = RijndaelSymmetric.ApplicationIVString,
                           DecryptedUsername = userName,
                           SecurePassword = newPassword
                       };
            BravazaConfiguration.StoreCredential(cred);


        }

    }
}

/*
 * Runs a dialog that hosts an embedded Chromium browser (CefSharp) in which the user logs in and
 * edits a folder share, and implements IShareUi so the share interpreter can report back to it.
 * Most notifications become DialogMessage items in a concurrent queue, which ShowDialogMessages
 * drains one box at a time on the UI thread. Header changes and other UI work from any thread are
 * posted to guiContext, the scheduler captured in the constructor. The constructor initializes CEF
 * unless it already is, Load builds the WebView and the interpreter and prepares the share in the
 * background, and OnClosing detaches handlers, disposes both and picks the DialogResult. Once
 * closing starts, isClosingDown suppresses queued messages and failure dialogs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using ZenneRo.Browser;
using ZenneRo.Helpers;
using ZenneRo.Properties;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Sharing;
using log4net;

namespace ZenneRo.Dialogs
{
    public class BrowserForm : Form, IShareUi
    {
        private const int FormPaddingWidth = 0;
        /// <summary>
        /// Height in pixels of the heading band: OnPaint draws the divider at this y, and OnResize
        /// places the browser one pixel below it.
        /// </summary>
        private const int FormPaddingHeight = 50;
        /// <summary>
        /// Milliseconds CloseDialog keeps the closing title on screen before it calls Close.
        /// </summary>
        private const int ClosingDelay = 1500;
        private const int InformationWaitDelay = 4000;
        private const int FormHeaderOffset = FormPaddingHeight;

        private static ILog logger;

        /// <summary>
        /// These keys are MessageGuid plus a fixed suffix, built in the constructor; a message that
        /// carries a key is shown through NativeMessageBox.ShowMessageBoxCheck instead of a plain
        /// MessageBox.
        /// </summary>
        private readonly string loginMessageKey;

        private readonly string loginEmailMismatchKey;

        private readonly string sharingMessageKey;

        private readonly string newShareMessageKey;

        private readonly string navBlockMessageKey;

        private readonly bool isNewShare;

        private readonly bool isShareOwner;

        /// <summary>
        /// Bound to the synchronization context of the thread that runs the constructor; every task
        /// started with it runs its body on that thread, so controls can be touched from callers on
        /// other threads.
        /// </summary>
        private readonly TaskScheduler guiContext;

        private readonly string decryptedDirectoryName;

        private readonly MailAddress sharer;

        /// <summary>
        /// Cache folder for CEF; its parent, kept in bravazaTempDirectory, receives cef.log. If
        /// CreateCacheDirectory falls back to the system temp path, the parent is that path's
        /// parent.
        /// </summary>
        private readonly DirectoryInfo cacheDirectory;

        private readonly DirectoryInfo bravazaTempDirectory;

        /// <summary>
        /// Created only by the parameterized constructor, so it stays null when the parameterless
        /// one is used alone; OnClosing checks for that.
        /// </summary>
        private readonly ConcurrentQueue<DialogMessage> messages;

        private static readonly Guid MessageGuid = new Guid("2AF555C2-D48F-404D-9B88-56E2E104B45B");

        private IShareHandler shareHandler;

        private WebView webView;

        /// <summary>
        /// Null before Load has run and again after OnClosing.
        /// </summary>
        private DropboxShareInterpreter shareInterpreter;

        private bool firstActivation;

        /// <summary>
        /// Set while a drain loop is showing boxes, so a further ShowDialogMessages call does not
        /// start a second loop; the running loop still picks up new items because it dequeues until
        /// the queue is empty.
        /// </summary>
        private bool isShowingMessage;

        private bool isClosingDown;

        /// <summary>
        /// When set, it overrides the OK/Cancel choice OnClosing would make;
        /// ShowInitFailureAndClose sets it to Abort.
        /// </summary>
        private DialogResult? result;

        private IContainer components = null;

        private Label headingTitle;

        private ToolStripContainer toolStripContainer1;

        private Pen borderPen;

        /// <summary>
        /// The keys, the scheduler and the cache directory are all set here, so they exist before
        /// the parameterized constructor calls InitializeCef, which reads cacheDirectory.
        /// </summary>
        public BrowserForm()
        {
            loginMessageKey = MessageGuid.ToString() + "_LoginRedirect";
            loginEmailMismatchKey = MessageGuid.ToString() + "_LoginEmailMismatch";
            sharingMessageKey = MessageGuid.ToString() + "_SharingInfo";
            newShareMessageKey = MessageGuid.ToString() + "_NewShareInfo";
            navBlockMessageKey = MessageGuid.ToString() + "_NavBlocking";
            firstActivation = true;
            Log.Debug("Running BrowserForm constructor");
            guiContext = TaskScheduler.FromCurrentSynchronizationContext();
            InitializeComponent();
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
            Resize += OnResize;
            Activated += BrowserFormActivated;
            Load += BrowserFormLoaded;
            // By default this yields %TEMP%\bravaza\BrowserCache, so the parent is %TEMP%\bravaza.
            cacheDirectory = CreateCacheDirectory();
            bravazaTempDirectory = cacheDirectory.Parent;
        }

        /// <summary>
        /// Chains to the parameterless constructor first. If CEF cannot be initialized, the
        /// exception is logged and a failure box and Close are posted to the UI thread, so the
        /// constructor still returns normally.
        /// </summary>
        public BrowserForm(IShareHandler shareHandler, MailAddress sharer, string decryptedDirectoryName, bool isNewShare = true, bool isShareOwner = true)
            : this()
        {
            this.shareHandler = shareHandler;
            this.sharer = sharer;
            this.decryptedDirectoryName = decryptedDirectoryName;
            this.isNewShare = isNewShare;
            this.isShareOwner = isShareOwner;
            messages = new ConcurrentQueue<DialogMessage>();
            try
            {
                InitializeCef();

                Log.Debug("Finished running BrowserForm constructor");
            }
            catch (Exception exception)
            {
                Log.Error("Failed to initialize browser component", exception);
                ShowInitFailureAndClose();
            }
        }

        public string Header
        {
            get
            {
                return headingTitle.Text;
            }

            // The setter only posts the change to guiContext, so it can be called from any thread,
            // but the label may not show the new text until after the setter returns. A failure in
            // the posted work is logged by the continuation; the catch covers only errors while
            // scheduling it.
            set
            {
                try
                {
                    Task.Factory.StartNew(
                        () =>
                        {
                            headingTitle.Text = value;
                            headingTitle.Refresh();
                        },
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        guiContext).ContinueWith(
                            headerTask =>
                            {
                                Log.Warn("Failed to set text", headerTask.Exception);
                            },
                            TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (Exception exception)
                {
                    Log.Warn("Failed to set the text on the header", exception);
                }
            }
        }

        private static ILog Log
        {
            get
            {
                // Created on first use; it is static because the static members Shutdown and
                // CreateCacheDirectory log through it.
                return logger ?? (logger = LogManager.GetLogger(typeof(BrowserForm)));
            }
        }

        /// <summary>
        /// Shuts down the process-wide CEF instance if it was initialized; a failure is logged, not
        /// thrown.
        /// </summary>
        public static void Shutdown()
        {
            if (CEF.IsInitialized)
            {
                try
                {
                    CEF.Shutdown();
                }
                catch (Exception exception)
                {
                    Log.Warn("Shutting down ChromeEmbeddedFramework failed", exception);
                }
            }
        }

        public void SetShareHeader()
        {
            Header = string.Format(Resources.BrowserSharingTitle, decryptedDirectoryName);
        }

        public void NotifyLoginRedirect()
        {
            // The login title is shown only while no email alias has been set up, so the alias
            // headings are not overwritten. This needs shareInterpreter, which exists only after the
            // form has loaded.
            if (shareInterpreter.EmailAlias == null)
            {
                Header = Resources.BrowserLoginTitle;
            }
        }

        public void NotifyRegisterNotAllowed()
        {
            messages.Enqueue(
                new DialogMessage(
                    Resources.BrowserRegistrationStopped,
                    Resources.BrowserRegistrationTitle));
            ShowDialogMessages();
        }

        /// <summary>
        /// The text names sharer.Address. The box carries a check key and StopProgress, so after
        /// the queue is drained OnBrowserLoadingChanged is raised with false.
        /// </summary>
        public void NotifyInvalidEmail(MailAddress loginAddress)
        {
            var message = string.Format(Resources.BrowserLoginEmailMismatchInfo, sharer.Address);

            messages.Enqueue(
                new DialogMessage(
                    message,
                    Resources.BrowserLoginEmailMistmatchTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    loginEmailMismatchKey,
                    true));
            ShowDialogMessages();
        }

        public void NotifyMemberInviteRestrictions()
        {
        }

        /// <summary>
        /// A null key sends this box through the plain MessageBox path; StopProgress is set as for
        /// the email mismatch box.
        /// </summary>
        public void NotifyOwnerCannotLeaveShare()
        {
            messages.Enqueue(
                new DialogMessage(
                    Resources.BrowserSharingOwnerLeaveMessage,
                    Resources.BrowserSharingOwnerLeaveTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    null,
                    true));
            ShowDialogMessages();
        }

        public void NotifySettingMemberInviteNotSupported()
        {
            messages.Enqueue(
                new DialogMessage(
                    Resources.BrowserMemberInviteBlockInfo,
                    Resources.BrowserMemberInviteBlockTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand));
            ShowDialogMessages();
        }

        public void NotifyChangeOwnerNotSupported()
        {
            messages.Enqueue(
                new DialogMessage(
                    Resources.BrowserChangeOwnerInfo,
                    Resources.BrowserChangeOwnerTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand));
            ShowDialogMessages();
        }

        public void NotifySyncIssues(string directoryName)
        {
            var message = new DialogMessage(
                Resources.BrowserFolderNotSynced,
                Resources.BrowserFolderNotSyncedTitle,
                MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Exclamation);

            // Runs on the UI thread inside the drain loop once the box is closed: Retry reloads
            // the page through the interpreter and Cancel closes the dialog after the closing
            // delay.
            message.ResponseHandler = (dialogResult) =>
            {
                if (DialogResult.Retry == dialogResult)
                {
                    shareInterpreter.Reload();
                }
                else if (DialogResult.Cancel == dialogResult)
                {
                    CloseDialog();
                }
            };

            messages.Enqueue(message);
            ShowDialogMessages();
        }

        public void NotifyShareChanged()
        {
            // For example, the sharing title with the folder name, followed by the new-share
            // suffix when isNewShare is true, else the modify suffix.
            var title = string.Format(Resources.BrowserSharingTitle, decryptedDirectoryName);
            if (isNewShare)
            {
                title += Resources.BrowserSharingNewAppendTitle;
            }
            else
            {
                title += Resources.BrowserSharingModifyAppendTitle;
            }

            Header = title;
        }

        public void NotifyShareInstructions(string encryptedDirectoryName)
        {
            var message = string.Format(Resources.BrowserSharingHandling, decryptedDirectoryName, encryptedDirectoryName);
            messages.Enqueue(
                new DialogMessage(
                    message,
                    Resources.BrowserSharingInstructionTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    sharingMessageKey));
            ShowDialogMessages();
        }

        public void NotifyNewShare()
        {
            messages.Enqueue(
                new DialogMessage(
                    Resources.BrowserNewSharingInfo,
                    Resources.BrowserNewSharingTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    newShareMessageKey));
            ShowDialogMessages();
        }

        /// <summary>
        /// Title and check key are always the navigate-block ones, whatever icon the caller passes.
        /// </summary>
        public void NotifyMessage(MessageBoxIcon icon, string message)
        {
            messages.Enqueue(
                new DialogMessage(
                    message,
                    Resources.BrowserNavigateBlockTitle,
                    MessageBoxButtons.OK,
                    icon,
                    navBlockMessageKey));
            ShowDialogMessages();
        }

        /// <summary>
        /// Shows its box directly on the UI thread instead of queuing it, so neither
        /// isShowingMessage nor isClosingDown holds it back. An InvalidEmailException with reason
        /// EmailAlreadyRegistered names the address, any other reason gives the invalid-format
        /// text, and any other exception type embeds exception.Message. In all three cases the page
        /// is then reloaded.
        /// </summary>
        public void HandleFailedEmailAlias(Exception exception, MailAddress mailAddress)
        {
            Task.Factory.StartNew(
                () =>
                    {
                        if (exception is InvalidEmailException)
                        {
                            var invalid = exception as InvalidEmailException;
                            if (invalid.Reason == Reason.EmailAlreadyRegistered)
                            {
                                var registeredMessage = string.Format(Resources.BrowserEmailAliasAlreadyRegistered, mailAddress.Address);
                                MessageBox.Show(
                                    this,
                                    registeredMessage,
                                    Resources.BrowserEmailAliasRegisteredTitle,
                                    MessageBoxButtons.OK);
                            }
                            else
                            {
                                MessageBox.Show(
                                    this,
                                    Resources.BrowserEmailAliasInvalidFormat,
                                    Resources.BrowserEmailAliasInvalidTitle,
                                    MessageBoxButtons.OK);
                            }
                        }
                        else
                        {
                            var message = string.Format(Resources.BrowserEmailAliasGeneralFailure, exception.Message);
                            MessageBox.Show(
                                this,
                                message,
                                Resources.BrowserEmailAliasGeneralTitle,
                                MessageBoxButtons.OK);
                        }

                        GoBackToDropboxLogin();
                    },
                CancellationToken.None,
                TaskCreationOptions.None,
                guiContext);
        }

        public void NotifyEmailAliasRegistered(MailAddress mailAddress)
        {
            Header = Resources.BrowserEmailAliasVerifiedTitle;
            Task.Factory.StartNew(
              () =>
              {
                  // Replace substitutes only the literal {0}, so other braces in the HTML resource
                  // are left as they are, where string.Format would require them to be doubled.
                  var content = Resources.BrowserEmailAliasSuccess.Replace("{0}", mailAddress.Address);

                  webView.LoadHtml(content);
              },
              CancellationToken.None,
              TaskCreationOptions.None,
              guiContext);
        }

        public void ShowEmailAliasOptions()
        {
            Header = Resources.BrowserEmailAliasTitle;
        }

        /// <summary>
        /// Sets isClosingDown first, so messages queued later are not shown. The posted task
        /// changes the window title, blocks the UI thread for ClosingDelay (1500 ms) and then
        /// closes; the caller waits until that task has finished.
        /// </summary>
        public void CloseDialog()
        {
            isClosingDown = true;
            Task closeTask = new Task(
            () =>
            {
                Text = Resources.BrowserClosingTitle;
                Thread.Sleep(ClosingDelay);
                Close();
            });
            closeTask.ContinueWith(
              task =>
              {
                  Log.Warn("Failed to close", task.Exception);
              },
              TaskContinuationOptions.OnlyOnFaulted);
            closeTask.Start(guiContext);
            closeTask.Wait();
        }

        /// <summary>
        /// Unhooks the form's own handlers and empties the queue before the view and interpreter
        /// are disposed, so no resize, activation or queued box reaches them once they are gone.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            isClosingDown = true;
            Resize -= OnResize;
            Activated -= BrowserFormActivated;
            Load -= BrowserFormLoaded;
            if (messages != null)
            {
                DialogMessage dropped;
                while (messages.TryDequeue(out dropped))
                {
                }
            }

            if (webView != null)
            {
                // Handlers are detached before disposal so that no callbacks reach a disposed view
                // or interpreter.
                webView.LoadCompleted -= shareInterpreter.WebViewOnLoadCompleted;
                webView.LifeSpanHandler = null;
                webView.Dispose();
                webView = null;
            }

            // Only after Load has created the interpreter: a stored result, such as Abort after an
            // init failure, wins; otherwise the result is OK if the interpreter reports a changed
            // share, else Cancel.
            if (shareInterpreter != null)
            {
                if (result == null)
                {
                    DialogResult = shareInterpreter.HasShareChanged ? DialogResult.OK : DialogResult.Cancel;
                }
                else
                {
                    DialogResult = result.Value;
                }

                shareInterpreter.BrowserLoadingChanged -= OnBrowserLoadingChanged;
                shareInterpreter.Dispose();
                shareInterpreter = null;
            }

            // Drops the reference to the handler passed in; the form does not dispose it.
            shareHandler = null;
            base.OnClosing(e);
        }

        /// <summary>
        /// Escape closes the form through the normal OnClosing path; returning true marks the key
        /// as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Draws the divider between the heading band and the browser at y = 50 across the full
        /// client width.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var height = (float)FormHeaderOffset;
            e.Graphics.DrawLine(borderPen, 0, height, ClientSize.Width, height);
        }

        /// <summary>
        /// Try to create a cache directory for cef. If no access is possible revert to using temporary directory of environment
        /// </summary>
        /// <returns>The directory to be used</returns>
        private static DirectoryInfo CreateCacheDirectory()
        {
            DirectoryInfo cacheDir = null;
            try
            {
                // Results in %TEMP%\bravaza\BrowserCache; CreateDirectory succeeds when the
                // folder already exists.
                var path = Path.Combine(Path.GetTempPath(), "bravaza", "BrowserCache");
                cacheDir = Directory.CreateDirectory(path);
                Log.Info("Cache dir is: " + cacheDir.FullName);
            }
            catch (IOException e)
            {   
                Log.Error("Failed to create cache directory", e);
            }
            catch (ArgumentException ae)
            { 
                Log.Warn("Invalid argument to create directory. Should not occurs - ignoring", ae);
            }
            catch (UnauthorizedAccessException ue)
            {
                Log.Warn("Should not get unauthorized access exception to a temp directory - ignoring", ue);
            }
            catch (NotSupportedException ne)
            {
                Log.Warn("Should not get not supported exception - ignoring", ne);
            }

            // If one of the four caught exceptions occurred, cacheDir is still null and the system
            // temp folder is used instead; exceptions of other types propagate to the caller.
            return cacheDir ?? new DirectoryInfo(Path.GetTempPath());
        }

        /// <summary>
        /// Configures CEF with the cache folder, proxy auto-detection, pack loading disabled, the
        /// en-US locale and a log file next to the cache. If CEF.Initialize returns false, the
        /// failure box is shown and the form closes.
        /// </summary>
        private void InitializeCef()
        {
            if (!CEF.IsInitialized)
            {
                Log.Info("About to initialize CEF");
                var settings = new CefSharp.Settings
                {
                    CachePath = cacheDirectory.FullName,
                    AutoDetectProxySettings = true,
                    PackLoadingDisabled = true,
                    Locale = "en-US",
                    LogFile = Path.Combine(bravazaTempDirectory.FullName, "cef.log"),
                };

                var initializeResult = CEF.Initialize(settings);
                Log.DebugFormat("CEF initiazation returned {0}", initializeResult);
                
                if (!initializeResult)
                {
                    ShowInitFailureAndClose();
                    return;
                }
            }
            else
            {
                Log.Debug("CEF is already initialized!");
            }
        }

        private void GoBackToDropboxLogin()
        {
            shareInterpreter.Reload();
        }

        /// <summary>
        /// Builds the browser below the heading band, creates the interpreter on the UI thread and
        /// wires it to the view, then prepares the share on a worker thread. InitializeCef is tried
        /// again here in case the constructor's attempt did not leave CEF initialized.
        /// </summary>
        private void BrowserFormLoaded(object sender, EventArgs e)
        {
            Log.Debug("BrowserFormLoaded event");
            var paddingHeight = FormPaddingHeight;
            var paddingWidth = FormPaddingWidth;
            var width = ClientSize.Width;
            // With the default 753-pixel client height this gives 753 - 50 = 703; the OnResize
            // call at the end then resets it to 702 at y = 51.
            var height = ClientSize.Height - paddingHeight;
            headingTitle.Left = paddingWidth - 1;

            if (!CEF.IsInitialized)
            {
                InitializeCef();
            }

            // Plugins, Java, WebGL and developer tools are turned off, and page scripts may not
            // close the window.
            var browserSettings = new BrowserSettings
            {
                PluginsDisabled = true,
                JavaDisabled = true,
                WebGlDisabled = true,
                DeveloperToolsDisabled = true,
                JavaScriptCloseWindowsDisallowed = true
            };
            webView = new WebView(null, browserSettings)
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Left = paddingWidth,
                Top = paddingHeight,
                Width = width,
                Height = height,
                AutoSize = true
            };
            webView.CreateControl();
            toolStripContainer1.ContentPanel.Controls.Add(webView);
            // The interpreter is made and attached here on the UI thread, so OnClosing always finds
            // it; only preparing the share runs on the default scheduler, off the UI thread.
            shareInterpreter = new DropboxShareInterpreter(
                                    this.webView,
                                    this.sharer,
                                    this.isNewShare,
                                    this.isShareOwner,
                                    this.shareHandler,
                                    this);

            shareInterpreter.BrowserLoadingChanged += OnBrowserLoadingChanged;
            webView.LoadCompleted += shareInterpreter.WebViewOnLoadCompleted;
            // The interpreter also receives the view's life-span callbacks; OnClosing clears this
            // before disposing the view.
            webView.LifeSpanHandler = shareInterpreter;
            // Runs on the default scheduler, off the UI thread. A false result from Initialize, or
            // an exception logged by the continuation, leads to ShowInitFailureAndClose, which
            // works from this thread because it posts its UI work to guiContext.
            Task.Factory.StartNew(
                () =>
                    {
                        if (!shareInterpreter.Initialize())
                        {
                            ShowInitFailureAndClose();
                            return;
                        }

                        Log.Debug("Dropbox share interpreter got initialized and share got prepared.");
                    }).ContinueWith(
                        task =>
                            {
                                Log.Error("Failure while preparing the share", task.Exception.GetBaseException());
                                ShowInitFailureAndClose();
                            },
                        TaskContinuationOptions.OnlyOnFaulted);
            
            // Brings the window to the front, then applies the final layout once the browser
            // exists.
            Win32UiUtilities.TrySetWindowForeground(Handle);
            OnResize(this, new EventArgs());
        }

        private void OnBrowserLoadingChanged(object sender, LoadingStatusChangedEventArgs args)
        {
        }

        private void BrowserFormActivated(object sender, EventArgs eventArgs)
        {
            Log.Debug("Activated Event");
            if (firstActivation)
            {
                Log.Debug("First time activation");
                firstActivation = false;
            }
        }

        /// <summary>
        /// Stretches the heading to the client width and, once the browser exists, places it one
        /// pixel below the divider. For example, a 1182x753 client area gives browser bounds (0,
        /// 51, 1182, 702).
        /// </summary>
        private void OnResize(object sender, System.EventArgs eventArgs)
        {
            Log.Debug("Resizing BrowserForm");
            headingTitle.Width = this.ClientSize.Width;

            if (webView != null)
            {
                webView.Bounds = new Rectangle(0, FormHeaderOffset + 1, this.ClientSize.Width, this.ClientSize.Height - (FormHeaderOffset + 1));
                webView.Width = this.ClientSize.Width;
                webView.Height = this.ClientSize.Height - (FormHeaderOffset + 1);
            }
        }

        /// <summary>
        /// Does nothing once closing has begun. Otherwise it stores Abort, so OnClosing reports
        /// DialogResult.Abort, then shows the failure box and closes on the UI thread; a fault
        /// there is logged at info level with the inner exception's message.
        /// </summary>
        private void ShowInitFailureAndClose()
        {
            if (isClosingDown)
            {
                // no reason to blare a dialog box if this is the case anyway
                Log.Info("No need to show error dialog if the share dialog is closing down anyway");
                return;
            }

            result = DialogResult.Abort;

            Task
                .Factory
                .StartNew(
                    () =>
                    {
                        MessageBox.Show(
                            this,
                            Resources.BrowserInitializeFailure,
                            Resources.BrowserInitializeFailureTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        Close();
                    },
                    CancellationToken.None,
                    TaskCreationOptions.None,
                    guiContext)
                .ContinueWith(
                    task =>
                    {
                        Log.InfoFormat("Failure when closing down {0}", task.Exception.InnerException.Message);
                    },
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Posts one drain loop to the UI thread; the loop shows the queued boxes one after another
        /// until the queue is empty.
        /// </summary>
        private void ShowDialogMessages()
        {
            if (isShowingMessage || isClosingDown)
            {
                return;
            }

            Task.Factory.StartNew(
                () =>
                {
                    bool stopGlobalProgress = false;
                    DialogMessage message;
                    while (messages.TryDequeue(out message))
                    {
                        isShowingMessage = true;
                        DialogResult result;
                        // A message without a key uses the standard box with its own buttons and
                        // icon; a keyed message goes to ShowMessageBoxCheck, which is given only
                        // the text, title and key.
                        if (string.IsNullOrEmpty(message.MessageKey))
                        {
                            result = MessageBox.Show(this, message.MessageText, message.Title, message.Buttons, message.Icon);
                        }
                        else
                        {
                            result = NativeMessageBox.ShowMessageBoxCheck(this, message.MessageText, message.Title, message.MessageKey);
                        }

                        Log.Debug("Result from dialog box: " + result);
                        // The handler runs after its box closes and before the next queued box is
                        // shown.
                        if (message.ResponseHandler != null)
                        {
                            message.ResponseHandler(result);
                        }

                        // Any number of StopProgress messages in one drain lead to a single
                        // OnBrowserLoadingChanged(false) call after the queue is empty.
                        if (message.StopProgress)
                        {
                            stopGlobalProgress = true;
                        }
                    }

                    isShowingMessage = false;
                    if (stopGlobalProgress)
                    {
                        OnBrowserLoadingChanged(this, new LoadingStatusChangedEventArgs(false));
                    }

                },
                CancellationToken.None,
                TaskCreationOptions.None,
                guiContext);
        }

        /// <summary>
        /// Also disposes the tool strip container and the divider pen created in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (toolStripContainer1 != null)
                {
                    toolStripContainer1.Dispose();
                }

                if (borderPen != null)
                {
                    borderPen.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Log.Debug("BrowserForm InitializeComponent");
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            Icon = Resources.Icon;
            Name = "BrowserForm";
            Text = Resources.BrowserFormTitle;
            ResumeLayout(false);
            toolStripContainer1 = new ToolStripContainer();
            headingTitle = new Label();
            borderPen = new Pen(Color.DarkGray);
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1.ContentPanel
            // 
            toolStripContainer1.ContentPanel.BackColor = Color.Transparent;
            toolStripContainer1.ContentPanel.BackgroundImageLayout = ImageLayout.None;
            toolStripContainer1.ContentPanel.Controls.Add(headingTitle);
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.Location = new Point(0, 0);
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Size = new Size(1182, 753);
            toolStripContainer1.TabIndex = 0;
            toolStripContainer1.Text = "toolStripContainer1";
            // 
            // headingTitle
            // 
            headingTitle.AutoSize = false;
            headingTitle.BackColor = Color.Transparent;
            headingTitle.CausesValidation = false;
            headingTitle.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            headingTitle.TextAlign = ContentAlignment.MiddleCenter;
            headingTitle.Top = 15;
            headingTitle.Name = "headingTitle";
            headingTitle.Size = new System.Drawing.Size(487, 28);
            headingTitle.TabIndex = 0;
            headingTitle.Text = Resources.BrowserInitialTitle;
            // 
            // BrowserForm
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1182, 753);
            Controls.Add(toolStripContainer1);
            MinimumSize = new Size(800, 600);
            Name = "BrowserForm";
            StartPosition = FormStartPosition.CenterScreen;
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.ContentPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ResumeLayout(false);

            Log.Debug("BrowserForm InitializeComponent finished");
        }

        #endregion Windows Form Designer generated code
    }
}

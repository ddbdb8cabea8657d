/*
 * Drives the sign-in page of the setup wizard. It checks the entered email and password, then logs
 * in and initialises the user on a background task, and reports each failure as an inline message,
 * feedback text and a FailedLoginAttempt with a focus hint. It subscribes lazily to the shared
 * initialization service, whose events re-notify ActionsEnabled and the progress and download
 * visibilities. A version notice newer than the running assembly disables the actions. Validate
 * must run before GetNextViewModel, because IsValid reads the result that Validate leaves behind.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenneRo.Dialogs;
using ZenneRo.Initialization;
using ZenneRo.Properties;
using ZenneRo.UserControls;
using log4net;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Exceptions;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using Bravaza.Model.VersionCheck;

namespace ZenneRo.ViewModels
{
  public class LoginVM : InitWizardBaseVM, IDisposable, IVersionUpdateNotification
  {
    #region Private Members

    /// <summary>
    /// A single instance that is changed in place by the InlineMessage setter, so bindings to it
    /// always see the same object.
    /// </summary>
    private readonly InlineMessage _inlineMessage = new InlineMessage();
    /// <summary>
    /// Left null until the first InitService read, which fills it and subscribes the handlers.
    /// </summary>
    private IInitializationService _initService;
    private BravazaVersionInfo _versionInfo = null;
    private bool _cloudProviderInstalled = true;
    /// <summary>
    /// Cache for the stored credential, filled by KnownUser only when the credential has a
    /// decrypted username.
    /// </summary>
    private UserCredential _knownCredential;
    private bool _updateClientFailed = false;
    private String _updateClientFailedText;
    private bool _downloading;
    private System.Security.SecureString _password;
    /// <summary>
    /// Null means the input is valid; IsValid is derived from this alone.
    /// </summary>
    private ValidationResult _validationResult;
    #endregion

    #region Constructor

    public LoginVM()
    {
      RunMainWindow = true;
    }

    public LoginVM(bool runMainWindow) : this()
    {
      RunMainWindow = runMainWindow;
    }
    #endregion

    #region Internal Properties

    internal event InlineMessageChangedHandler InlineMessageChanged;

    /// <summary>
    /// True only when a version notice has arrived and its NewVersion is strictly greater than
    /// RunningVersion; e.g. 2.1 against a running 2.0 gives true, while an equal 2.0 gives false
    /// and is logged.
    /// </summary>
    public bool UpdateAvailable
    {
      get
      {

        if (BravazaVersion == null)
           return false;
        else
        {
          if (BravazaVersion.NewVersion <= RunningVersion)
          {
            Log.InfoFormat("BravazaVersion property is set, but an old version is set which shouldn't happen BravazaVersion.NewVersion {0}, RunningVersion {1}", BravazaVersion.NewVersion, RunningVersion);
          }
          return BravazaVersion.NewVersion > RunningVersion;
        }
      }
    }

    public string Username { get; set; }

    /// <summary>
    /// SetPassword stores the caller's SecureString as it is; LogOn hands a Copy of it to the
    /// credential.
    /// </summary>
    public System.Security.SecureString Password
    {
      get { return _password; }
      private set { _password = value; }
    }
    #endregion

    #region Binding Properties and Commands

    public string Version
    {
      get { return RunningVersion.ToString(); }
    }

    public override bool ActionsEnabled
    {
      get
      {
        // While an update is available, sign-in and the other actions stay disabled. This holds
        // whatever the inline message or initialisation state is; otherwise the page's busy state
        // decides, as on the other pages.
        return !UpdateAvailable && base.ActionsEnabled;
      }
    }

    public override bool IsValid
    {
      get { return ( _validationResult == null ); }
    }

    public override string WizardTitle
    {
      get
      {
        return Resources.SignInToBravaza;
      }
    }

    /// <summary>
    /// Mirrors ActionsEnabled and logs each read at debug level.
    /// </summary>
    public bool LoginEnabled
    {
      get
      {
        Log.DebugFormat("LoginEnabled_Get is called with {0}", ActionsEnabled);
        return ActionsEnabled;
      }
    }

    public bool AppInitProgress
    {
      get
      {
        return InitService.IsAppInitRunning;
      }
    }

    /// <summary>
    /// Hidden keeps the layout space of the progress control while init is not running.
    /// </summary>
    public Visibility IsProgressVisible
    {
      get
      {
        if (AppInitProgress)
          return Visibility.Visible;
        return Visibility.Hidden;
      }
    }

    /// <summary>
    /// Read from the assembly of the runtime type, so a subclass in another assembly would report
    /// that assembly's version.
    /// </summary>
    public Version RunningVersion { get { return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version; } }

    public bool DownloadInProgress
    {
      get { return _downloading; }
      // Raises notifications only on a real change, and DownloadProgressVisiblity is re-notified
      // along with it.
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

    public bool IsUsernameFocused { get; set; }
    public bool IsPasswordFocused { get; set; }

    #endregion

    #region Internal Properties/Commands

    internal System.Windows.Controls.ValidationResult ValidationResult
    {
      get { return _validationResult; }
      set
      {
        // The same reference or an equal result counts as no change, so no notifications are sent.
        if (value == _validationResult || (value != null && value.Equals(_validationResult)))
          return; // not changed

        _validationResult = value;
        Notify(() => IsValid);

        // A failing result re-notifies the focus flags, so the view can move focus to the field
        // that ValidateUserInput or LogOnAction flagged.
        if (_validationResult != null)
          NotifyAllFocusProperties();
      }
    }

    public Visibility DownloadProgressVisiblity
    {
      get
      {
        if (DownloadInProgress)
          return Visibility.Visible;
        return Visibility.Hidden;
      }
    }

    internal InlineMessage InlineMessage
    {
      get { return _inlineMessage; }
      // Null only sets MessageType to None and sends no notifications. Any other value copies its
      // message, type, tooltip and fade-out flag into the shared instance, then re-notifies
      // visibility and ActionsEnabled.
      set
      {
        if (value == null)
        {
          _inlineMessage.MessageType = InlineMessageType.None;
          return;
        }

        _inlineMessage.Message = value.Message;
        _inlineMessage.MessageType = value.MessageType;
        _inlineMessage.TooltipMessage = value.TooltipMessage;
        _inlineMessage.FadeOutMessage = value.FadeOutMessage;

        Notify(() => InlineMessageVisibility);
        Notify(() => ActionsEnabled);
      }
    }

    internal Visibility InlineMessageVisibility
    {
      get
      {
        if (InlineMessage != null)
          return InlineMessage.MessageVisibility;
        return Visibility.Collapsed;
      }
    }

    internal IInitializationService InitService
    {
      // On first access, subscribes to the init events; the download events are attached only if
      // VersionCheckService already exists at that moment.
      get
      {
        if (_initService == null)
        {
          _initService = ZenneRoInitializationService.Instance;
          _initService.ApplicationInitializationChanged += AppInitChanged;
          _initService.ApplicationInitializationError += AppInitError;
          _initService.UserInitializationChanged += UserInitChanged;
          if (_initService.VersionCheckService != null)
          {
            _initService.VersionCheckService.DownloadUpdateStarted += DownloadUpdateStarted;
            _initService.VersionCheckService.DownloadUpdateCompleted += DownloadUpdateCompleted;
          }
        }

        return _initService;
      }
    }

    internal bool LoggedIn { get; private set; }

    internal UserCredential KnownUser
    {
      // Without a usable cached credential, each read asks the service again; one without a
      // decrypted username is returned but not cached.
      get
      {
        var data = _knownCredential;
        if (data == null)
        {
          data = InitService.AvailableUsername;
          if (data != null && data.DecryptedUsername != null)
            _knownCredential = data;
        }
        return data;
      }
    }

    internal bool RunMainWindow { get; private set; }

    private BravazaVersionInfo BravazaVersion
    {
      get { return _versionInfo; }
      // Fed by NotifyUpdate, because LogOn passes this instance to AppInit as the update notifier;
      // each set re-evaluates ActionsEnabled and UpdateAvailable.
      set
      {
        if (Log.IsDebugEnabled) Log.Debug("Setting BravazaVersion information: " + value);
        _versionInfo = value;
        Notify(() => ActionsEnabled);
        Notify(() => UpdateAvailable); 
      }
    }

    #endregion

    #region Private Properties

    private ILocalFileSystemProvider LocalFsProvider
    { get { return Context.LocalFsProvider; } }

    private IBravazaAppContext Context
    { get { return BravazaAppContextFactory.AppContext; } }

    #endregion

    #region Public Methods

    #region IVersionUpdateNotification

    public void NotifyUpdate(BravazaVersionInfo versionInfo)
    {
      BravazaVersion = versionInfo;
    }

    #endregion
    #region IDisposable

    public void Dispose()
    {
      Dispose(false);
    }

    #endregion

    #endregion

    #region Command Methods

    public override string NextButtonCaption
    {
      get
      {
        return Resources.SignInWindowNextButtonCaption;
      }
    }

    /// <summary>
    /// Returns this page in every case; on valid input it shows the busy text and starts
    /// LogOnAction on a thread-pool task. The actual page change happens later, inside LogOnAction.
    /// </summary>
    public override InitWizardBaseVM GetNextViewModel()
    {
      if (!IsValid)
        return this; // Validation fails

      IsBusy = true;
      FeedbackText = Resources.SignInContactingBravaza;

      Notify(() => IsBusy);
      Notify(() => IsValid);
      Notify(() => FeedbackText);
      Notify(() => ValidationResult); // need this to clear the borders around the controls, they will be cleared in constructor with setting this false (see XAML)

      SetAllNonFocused();

      // Only a faulted task reaches WizardTaskError, e.g. the rethrown traffic-quota fault from
      // HandleFaultException.
      Task.Factory.StartNew(LogOnAction).ContinueWith(WizardTaskError, TaskContinuationOptions.OnlyOnFaulted); 
      return this;

    }

    /// <summary>
    /// Resets focus, result and feedback before checking again. The field is cleared directly and
    /// not through the property, so only a new failure from ValidateUserInput raises notifications.
    /// </summary>
    public override void Validate()
    {
      SetAllNonFocused();
      _validationResult = null;
      FeedbackText = string.Empty;
      ValidateUserInput();
      NotifyAllFocusProperties();

    }


    public override InitWizardBaseVM GetPreviousViewModel()
    {
      return AppBootstrapper.FirstTimeVM;
    }

    #endregion

    #region Internal Methods



    internal static UserCredential GetCredentialFromUsername(string username, UserCredential userCredentials)
    {
      if (userCredentials != null && username.Equals(userCredentials.DecryptedUsername))
        return userCredentials;
      return new UserCredential
      {
        ApplicationSeed = RijndaelSymmetric.ApplicationIVString,
        DecryptedUsername = username
      };
    }

    internal void SetPassword(System.Security.SecureString password)
    {
      Password = password;
    }

    /// <summary>
    /// Does nothing while init is running or already done, so repeated calls start at most one
    /// application init.
    /// </summary>
    internal void AppInit(IVersionUpdateNotification updateNotifier = null)
    {
      if (InitService.IsApplicationInitialized || InitService.IsAppInitRunning)
        return;

      LoggedIn = false;
      InitService.ApplicationInit(updateNotifier);

      Notify(() => IsProgressVisible);
      Notify(() => ActionsEnabled);
    }

    /// <summary>
    /// Returns null on success. Otherwise it returns the first failure in this order: missing
    /// username, missing password, login, user initialisation.
    /// </summary>
    internal FailedLoginAttempt? LogOn(string username, System.Security.SecureString passwd, Window ownerWindow)
    {
      if (!InitService.IsApplicationInitialized)
        AppInit(this);

      // Clears the previous message before any check, so a stale error does not stay next to a new
      // one.
      InlineMessage = null;

      if (String.IsNullOrEmpty(username))
      {
        InlineMessage = new InlineMessage
        {
          FadeOutMessage = true,
          Message = Resources.LoginVmValidateEmailMandatory,
          MessageType = InlineMessageType.Error
        };
        return new FailedLoginAttempt { ShowErrorInMessageBox = false, FocusElement = FocusSuggestion.UsernameTextBox };
      }

      if (passwd.IsNullOrEmpty())
      {
        InlineMessage = new InlineMessage
        {
          FadeOutMessage = true,
          Message = Resources.LoginVmValidatePasswordMandatory,
          MessageType = InlineMessageType.Error
        };
        return new FailedLoginAttempt { ShowErrorInMessageBox = false, FocusElement = FocusSuggestion.PasswordTextBox };
      }

      InitService.IsUserInitRunning = true;
      var credential = GetCredentialFromUsername(username, InitService.AvailableUsername);
      // The credential gets its own copy of the password, separate from the one held in Password.
      credential.SecurePassword = passwd.Copy();
      credential.StoreUsername = true;
      credential.StorePassword = true;
      FailedLoginAttempt? failedAttempt;
      // Both steps return true on failure together with the attempt to report. A null result means
      // the user is logged in and initialised. The login comes first, so that user initialisation
      // stores only a checked password.
      if (PerformLogin(ownerWindow, credential, out failedAttempt)) return failedAttempt;

      if (DoUserIntialization(credential, out failedAttempt)) return failedAttempt;

      return failedAttempt;
    }

    /// <summary>
    /// Changes only the type; the old text stays in the shared message.
    /// </summary>
    internal void ClearInlineError()
    {
      _inlineMessage.MessageType = InlineMessageType.None;
    }

    /// <summary>
    /// Shuts down log4net first, so buffered log lines are written before the application exits.
    /// </summary>
    internal void Shutdown()
    {
      log4net.LogManager.Shutdown();
      Application.Current.Shutdown();
    }

    internal void CancelLogin()
    {
      LoggedIn = false;
    }

    internal void UpdateClient()
    {
    }

    #endregion    

    #region Private Methods

    /// <summary>
    /// Detaches the three init handlers and drops the cached service, version and credential; a
    /// later InitService read would subscribe again.
    /// </summary>
    protected virtual void Dispose(bool runAsFinalizer)
    {
      if (_initService != null)
      {
        _initService.ApplicationInitializationChanged -= AppInitChanged;
        _initService.ApplicationInitializationError -= AppInitError;
        _initService.UserInitializationChanged -= UserInitChanged;
      }

      _initService = null;
      _versionInfo = null;
      _knownCredential = null;
      _inlineMessage.MessageType = InlineMessageType.None;
    }

    /// <summary>
    /// Runs on a background task, so the owner window stays null and GUI-bound work goes through
    /// InvokeInGuiDispatcher.
    /// </summary>
    private void LogOnAction()
    {

      var logonAttempt = LogOn(Username, Password, null); // don't associate window as owner, it's blocked at this point

      if (logonAttempt != null)
      {
        // show detailed error content in feedback text
        this.FeedbackText = logonAttempt.Value.ErrorMessage;
        // The failing result marks the page invalid and re-notifies the focus flags set just
        // below.
        this.ValidationResult = new ValidationResult(false, this.FeedbackText);

        this.IsBusy = false;
        Notify(() => IsBusy);
        if (logonAttempt.Value.FocusElement == FocusSuggestion.PasswordTextBox)
          this.IsPasswordFocused = true;
        else
          this.IsUsernameFocused = true;

        NotifyAllFocusProperties();

        InvokeInGuiDispatcher(() => // use invoke so that next if will happen when window is open (modal window in window blocks execution)
        {
          // reset cursor if login failed
          System.Windows.Input.Mouse.OverrideCursor = null;
        });
      }
      else
      {
        // Reads the first name of the current user from the app context once login and user
        // initialisation have both succeeded.
        this.FeedbackText = string.Format(Resources.SignInWelcomeBack, Bravaza.Model.BravazaAppContextFactory.AppContext.CurrentUser.FirstName);
        this.IsValid = true;

        Notify(() => FeedbackText);
        Notify(() => IsValid);

        InvokeInGuiDispatcher(() => // use invoke so that that moving to a new Async page has no delay (modal window is blocking execution)
        {
          // ChooseCloudServiceVM picks the next page, and the move happens on the GUI thread.
          InitWizardBaseVM nextVM = ChooseCloudServiceVM.GetDropboxOrFinishedVM();
          this.MoveAsyncToNextPage(nextVM);
        });

      }
    }

    /// <summary>
    /// Returns false with a null attempt on success, and installs the symmetric crypt service only
    /// after the login call has returned.
    /// </summary>
    private bool PerformLogin(Window ownerWindow, UserCredential credential, out FailedLoginAttempt? failedAttempt)
    {

      try
      {

        Bravaza.Model.User.PerformLogin(credential.DecryptedUsername, credential.SecurePassword);
        Bravaza.Model.BravazaAppContextFactory.AppContext.SymmetricCryptService = Bravaza.Services.RijndaelSymmetric.Instance;
      }
      catch (FileNotFoundException) // the user has no settings on this computer
      {
        LoggedIn = false;

        InlineMessage = new InlineMessage
        {
          FadeOutMessage = false,
          Message = Resources.LoginVmConfigNotFound1,
          MessageType = InlineMessageType.Information,
          ActionLinkName = Resources.LoginVmConfigNotFound2,
          MessageEnd = Resources.LoginVmConfigNotFound3,
          ActionLink = ActionLinkType.ConfigureAccount
        };

        failedAttempt = new FailedLoginAttempt
        {
          ErrorMessage = Resources.LoginVmUserNotFound,
          ShowErrorInMessageBox = false,
          FocusElement = FocusSuggestion.UsernameTextBox
        };
        return true;
      }
      catch (FaultException fex)
      {
        LoggedIn = false;
        BravazaAppContextFactory.AppContext.Analytics.NotifyException(fex, false);
        failedAttempt = HandleFaultException(fex, ownerWindow);
        return true;
      }
      catch (Exception ex)
      {
        Log.Error("Error in initialization", ex);
        var loginAttempt = new FailedLoginAttempt
        {
          ShowErrorInMessageBox = false,
          FocusElement = FocusSuggestion.UsernameTextBox,
          ErrorMessage = Resources.WizardUnknownError,
          MessageBoxTitle = Resources.LoginVmNetworkErrorTitle
        };

        InlineMessage = new InlineMessage
        {
          Message = loginAttempt.ErrorMessage,
          MessageType = InlineMessageType.Error,
          FadeOutMessage = true
        };
        BravazaAppContextFactory.AppContext.Analytics.NotifyException(ex, false);
        failedAttempt = loginAttempt;
        return true;
      }
      failedAttempt = null;
      return false;
    }

    /// <summary>
    /// Stops at the first failure: empty username, then the email rule, then an empty password.
    /// Each failure sets a focus flag, the feedback text and the ValidationResult.
    /// </summary>
    private bool ValidateUserInput()
    {
      // generic validation
      if (String.IsNullOrEmpty(Username))
      {
        this.IsUsernameFocused = true;
        this.FeedbackText = Resources.WizardSignInEmailRequired;
        this.ValidationResult = new ValidationResult(false, Resources.WizardSignInEmailRequired);
        return false;
      }
      else
      {
        // The email rule returns a ValidationResult, which is stored as it is so that its
        // ErrorContent becomes the feedback text.
        var valid = User.Rules[UserRule.Email].Validate(Username, System.Globalization.CultureInfo.CurrentUICulture);

        if (!valid.IsValid)
        {
          this.IsUsernameFocused = true;
          this.FeedbackText = valid.ErrorContent.ToString();
          this.ValidationResult = valid;
          return false;
        }
      }

      // A null password or one yielding zero bytes counts as missing.
      if (Password == null || Password.GetBytes().Length == 0)
      {
        this.IsPasswordFocused = true;
        this.FeedbackText = Resources.WizardSignInPasswordRequired;
        this.ValidationResult = new ValidationResult(false, Resources.WizardSignInPasswordRequired);
        return false;
      }

      return true;
    }

    private void SetAllNonFocused()
    {
      IsUsernameFocused = false;
      IsPasswordFocused = false;
      NotifyAllFocusProperties();
    }

    private void NotifyAllFocusProperties()
    {
      Notify(() => IsUsernameFocused);
      Notify(() => IsPasswordFocused);
    }

    /// <summary>
    /// LoggedIn turns true only after UserInit returns. Only a TypeInitializationException is
    /// turned into a failed attempt; other exceptions propagate to the caller.
    /// </summary>
    private bool DoUserIntialization(UserCredential credential, out FailedLoginAttempt? loginAttempt)
    {
      try
      {
        InitService.UserInit(new UserInfoVM(), credential);
        LoggedIn = true;
      }
      catch (TypeInitializationException e) // if network error
      {
        LoggedIn = false;

        InlineMessage = new InlineMessage
        {
          FadeOutMessage = false,
          Message = "Error from Bravaza server: " + e.InnerException.Message,
          MessageType = InlineMessageType.Error,
          ActionLinkName = string.Empty,
          MessageEnd = string.Empty,
          ActionLink = ActionLinkType.None
        };

        loginAttempt = new FailedLoginAttempt
        {
          ErrorMessage = "Error from Bravaza server",
          ShowErrorInMessageBox = false,
          FocusElement = FocusSuggestion.UsernameTextBox
        };
        return true;
      }
      loginAttempt = null;
      return false;
    }

    private void DownloadUpdateCompleted(object sender, EventArgs e)
    {
      DownloadInProgress = false;
    }

    private void DownloadUpdateStarted(object sender, EventArgs e)
    {
      DownloadInProgress = true;
    }

    /// <summary>
    /// Failures during application init are only logged here.
    /// </summary>
    private void AppInitError(object sender, Exception e)
    {
      Log.Info("Failed during AppInit: ", e);
    }

    private void AppInitChanged(object sender, PropertyChangedEventArgs e)
    {
      Notify(() => IsProgressVisible);
      Notify(() => ActionsEnabled);
    }

    private void UserInitChanged(object sender, PropertyChangedEventArgs e)
    {
      Notify(() => ActionsEnabled);
      Notify(() => IsProgressVisible);
    }

    /// <summary>
    /// Converts a fault code into a failed attempt. EmailPending gives an inline error focused on
    /// the password, and SecurityException a message box focused on the password.
    /// TrafficQuotaReached is rethrown. Every other code ends in a message box focused on the
    /// username.
    /// </summary>
    private FailedLoginAttempt? HandleFaultException(FaultException fex, Window ownerWindow)
    {
      ExceptionDataContext ctx;

      if (fex.Code == FaultException.UserExpired)
      {
        ctx = new ExceptionDataContext
        {
          Title = Resources.LoginVmUserExpiredTitle,
          Heading = Resources.LoginVmUserExpiredHeading,
          DetailedMessage = Resources.LoginVmUserExpiredDetail
        };
      }
      else if (fex.Code == FaultException.EmailPending)
      {
        InlineMessage = new InlineMessage
        {
          FadeOutMessage = false,
          Message = Resources.LoginVmUnverifiedUserDetail,
          MessageType = InlineMessageType.Error
        };
        return new FailedLoginAttempt
        {
          ShowErrorInMessageBox = false,
          ErrorMessage = InlineMessage.Message,
          FocusElement = FocusSuggestion.PasswordTextBox // since username doesn't exist at cloudStorage
        };

      }
      else if (fex.Code == FaultException.TrafficQuotaReached)
      {
        throw fex;
      }
      else if (fex.Code == FaultException.SecurityException)
      {
        return new FailedLoginAttempt
        {
          ShowErrorInMessageBox = true,
          ErrorMessage = Resources.SignInUnknownUser,
          MessageBoxTitle = Resources.LoginVmLoginErrorTitle,
          FocusElement = FocusSuggestion.PasswordTextBox
        }; //No such user!"
      }
      else
      {
        if (fex.Code == FaultException.NotFoundException) //authentication error
        {
          ctx = new ExceptionDataContext
          {
            DetailedMessage = Resources.SignInUnknownUser,
            Title = "Login error"
          };
        }
        else if (fex.Code == FaultException.PasswordLoginNotAvailable) //SignInUnavailable
        {
          ctx = new ExceptionDataContext
          {
            DetailedMessage = Resources.SignInUnavailable,
            Title = "Login error"
          };
        }
        else
        {
          // E.g. message "Timeout" with code 500 gives the server-error title followed by ":
          // Timeout (500)".
          var sb = new System.Text.StringBuilder(Resources.LoginVmServerErrorTitle).Append(": ").Append(fex.Message).Append(" (").Append(fex.Code).Append(")");
          ctx = new ExceptionDataContext
          {
            DetailedMessage = sb.ToString(),
            Heading = Resources.LoginVmServerErrorHeading,
            Title = Resources.LoginVmErrorTitle
          };
        }
      }

      // failed attempt, return parameters for dialog
      return new FailedLoginAttempt
      {
        ShowErrorInMessageBox = true,
        ErrorMessage = ctx.DetailedMessage,
        MessageBoxTitle = ctx.Title,
        FocusElement = FocusSuggestion.UsernameTextBox
      };
    }

    /// <summary>
    /// The background job's result carries either an exception or the downloaded installer file.
    /// ClientUpgradeFailed rethrows, so an installer is started only when no exception was
    /// reported.
    /// </summary>
    private void DownloadClientUpgradeCompletionHandler(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
    {
      var results = (JobResultBase)runWorkerCompletedEventArgs.Result;
      var exception = results.Exception;
      if (exception != null)
      {
        ClientUpgradeFailed(exception);
      }

      var fileInfo = (FileInfo)results.ReturnValue;
      if (Log.IsDebugEnabled) Log.Debug("Download client upgrade completed with file at: " + fileInfo.FullName);
      StartInstaller(fileInfo);
    }

    /// <summary>
    /// Clears the download state and restores the arrow cursor before rethrowing, so the page is
    /// usable again.
    /// </summary>
    private void ClientUpgradeFailed(Exception ex)
    {
      Log.Info("Client Upgrade Failed", ex);
      DownloadInProgress = false;
      Notify(() => ActionsEnabled);

      if (Cursors.Arrow != null && Mouse.OverrideCursor != Cursors.Arrow)
        Mouse.OverrideCursor = Cursors.Arrow;

      throw ex;
    }

    /// <summary>
    /// When the installer process responds, the logs are flushed and the application shuts down on
    /// the GUI thread; otherwise the failure text is updated with the installer's path.
    /// </summary>
    private void StartInstaller(FileInfo fileInfo)
    {
      DownloadInProgress = false;
      var ended = InstallerHelper.StartInstallerProcess(fileInfo);
      if (ended)
      {
        Log.Debug("The msiexec responds and we shut down now.");
        FlushLogBuffers(); // log the fact that we are shutting down before we do it 
        InvokeInGuiDispatcher(new GuiOperation(Shutdown));
      }
      else
      {
        Log.Debug("Failed to get response from msiexec");
        UpdateTextForInstallFailed(fileInfo);
      }
    }

    private void UpdateTextForInstallFailed(FileInfo downloadedInstaller)
    {
      _updateClientFailed = true;
      // The installer's full path is appended to the failure text.
      _updateClientFailedText = Resources.DownloadNewInstallerFailed + downloadedInstaller.FullName;
      if (Cursors.Arrow != null && Mouse.OverrideCursor != Cursors.Arrow)
        Mouse.OverrideCursor = Cursors.Arrow;
    }

    #endregion

  }
}

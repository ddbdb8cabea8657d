/*
 * Sign-up page of the setup wizard that holds the new user's name, e-mail username, password pair,
 * secret answer, invitation code and license consent for binding. Validate runs local rule checks
 * in a fixed order and asks the server about the e-mail only if all of them pass. Each failure
 * sets one focus flag, the feedback text and ValidationResult, and IsValid is simply whether
 * ValidationResult is null. GetNextViewModel starts account creation on a background task and
 * stays on this page. That task creates the user, initializes it with stored credentials, then
 * moves on to e-mail verification.
 */
using System;
using System.Globalization;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using ZenneRo.Initialization;
using ZenneRo.UserControls;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using Microsoft.Win32;
using Bravaza.Model.CloudProvider;
using ZenneRo.Properties;
using FaultException = Bravaza.Model.Exceptions.FaultException;

namespace ZenneRo.ViewModels
{
    public class UserInfoVM : InitWizardBaseVM
    {
        #region Fields
        private const int UserNotExist = 1001;
        private User _user;
        private SecureString _secretAnswer;
        private SecureString _password;

        private string _receivedCode;
        private string _authorizationCode;
        private ICustomer _customer;
        private bool _hasUserDataChanged;
        private bool _licenseAgreed;
        private IBravazaConfiguration _userConfig;
        private bool _isAuthCodeValid = true;
        private bool _actionsEnabled = true;
        private ValidationResult _validationResult;
        /// <summary>
        /// Assigned from ZenneRoInitializationService.Instance inside CreateAndInitializeUser and
        /// used there for the username lookup and UserInit.
        /// </summary>
        private BaseInitializationService _initService;
        /// <summary>
        /// One instance kept for the page's lifetime; the InlineMessage setter copies values into
        /// it rather than replacing it.
        /// </summary>
        private readonly InlineMessage inlineMessage = new InlineMessage();
        #endregion

        #region Constructor

        public UserInfoVM()
        {
            _user = new User();
        }
        #endregion

        #region PUBLIC Properties

        public override string Name
        {
            get
            {
                return "My profile";
            }
        }

        public override string SmallIconPath
        {
            get
            {
                return "/Resources/Images/Home.png";
            }
        }

        public IBravazaConfiguration UserConfig
        {
            get { return _userConfig; }
        }

        public string SessionId { get; set; }

        public string Username
        {
            get { return _user.Name; }
            set
            {
                // The current name is kept so it can be restored when the model rejects the new
                // value with a FaultException, whose message and code are then shown.
                var currentName = Username;
                try
                {
                    this._user.Name = value; 
                    Notify(() => this.Username);
                }
                catch (FaultException fe)
                {
                    _user.Name = currentName;
                    Notify(() => this.Username);
                    MessageBox.Show(fe.Message + " (" + fe.Code + ")");
                }
            }
        }

        public string FirstName
        {
            get { return _user.FirstName; }
            set
            {
                _user.FirstName = value;
                // Only first and last name edits mark the page as having unsaved changes.
                this.HasUnsavedChanges = true;
                Notify(() => this.FirstName);
            }
        }

        public string LastName
        {
            get { return _user.LastName; }
            set
            {
                _user.LastName = value;
                this.HasUnsavedChanges = true;
                Notify(() => this.LastName);
            }
        }

        public bool LicenseAgreed
        {
            get
            {
                return _licenseAgreed;
            }
            set
            {
                _licenseAgreed = value;
                Notify(() => this.LicenseAgreed);
            }
        }

        public string SecretQuestion
        {
            get { return _user.SecretQuestion; }
            set
            {
                _user.SecretQuestion = value;
                Notify(() => this.SecretQuestion);
            }
        }

        public SecureString SecretAnswer
        {
            get { return _secretAnswer; }
            set
            {
                _secretAnswer = value;
                Notify(() => this.SecretAnswer);
                // SecretAnswer and SecretAnswerPlain share one field, so both are notified
                // whichever of them is set.
                Notify(() => this.SecretAnswerPlain);
            }
        }

        public String SecretAnswerPlain
        {
            get
            {
                if (_secretAnswer != null)
                {
                    // Unwrap yields the plain text of the secure answer; null comes back when no
                    // answer was set.
                    return SecretAnswer.Unwrap();
                }
                return null;
            }
            set
            {
                _secretAnswer = value.ToSecureString();
                Notify(() => this.SecretAnswer);
                Notify(() => this.SecretAnswerPlain);
            }
        }

        public SecureString Password
        {
            get { return _password; }
            set
            {
                _password = value;
                Notify(() => this.Password);
            }
        }

        /// <summary>
        /// Raises no notification; it is read only by IsPasswordsEqual during validation.
        /// </summary>
        public SecureString RepeatPassword { get; set; }

        public string ReceivedCode
        {
            get { return _receivedCode; }
            set
            {
                _receivedCode = value;
                Notify(() => this.ReceivedCode);
            }
        }

        public string AuthorizationCode
        {
            get
            {
                return _authorizationCode != null ? _authorizationCode.Trim() : null;
            }
            set
            {
                // The stored value is trimmed but the incoming one is compared untrimmed. Stored
                // "ABC" with incoming "abc" returns here and keeps the earlier check, while " ABC"
                // is stored again and forces a new check.
                if (value.Equals(_authorizationCode, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                _authorizationCode = value.Trim();
                // Clearing the flag makes CheckInvitationCode ask the server again for the new
                // code.
                IsAuthorizationCodeChecked = false;
                Notify(() => this.AuthorizationCode);
            }
        }

        public bool IsAuthorizationCodeValid
        {
            get
            {
                return _isAuthCodeValid;
            }
            internal set
            {
                if (value == _isAuthCodeValid)
                {
                    return;
                }
                _isAuthCodeValid = value;
                Notify(() => this.IsAuthorizationCodeValid);
            }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                return _hasUserDataChanged;
            }
            internal set
            {
                if (value == _hasUserDataChanged)
                {
                    return;
                }
                _hasUserDataChanged = value;
                Notify(() => this.HasUnsavedChanges);
            }
        }

        public InlineMessage InlineMessage
        {
            get
            {
                return this.inlineMessage;
            }
            set
            {
                // Null and equal messages are ignored. Otherwise the three fields are copied into
                // the existing instance, so bindings to that object stay attached, and one
                // notification is raised.
                if (value == null) return;
                if (this.inlineMessage.Equals(value)) return;
                this.inlineMessage.Message = value.Message;
                this.inlineMessage.MessageType = value.MessageType;
                this.inlineMessage.TooltipMessage = value.TooltipMessage;
                Notify(() => this.InlineMessage);
            }
        }

        #endregion

        #region OVERRIDE PROPERTIES

        public override bool ActionsEnabled
        {
            get
            {
                return _actionsEnabled;
            }
            protected set
            {
                if (value == _actionsEnabled)
                {
                    return;
                }
                _actionsEnabled = value;
                Notify(() => this.ActionsEnabled);
            }
        }

        public override string WizardTitle
        {
            get
            {
                return Resources.InitializationWizardSignUpTitle;
            }
        }

        public override string NextButtonCaption
        {
            get
            {
                return Resources.InitializationWizardSignUpButton;
            }
        }

        public override bool IsValid
        {
            get
            {
                // Any non-null ValidationResult makes the page invalid, whatever that result's own
                // IsValid says.
                return (this.ValidationResult == null);
            }
        }
        #endregion OVERRIDE PROPERTIES

        #region Navigation Properties

        public bool IsUsernameFocused { get; set; }
        public bool IsFirstNameFocused { get; set; }
        public bool IsLastNameFocused { get; set; }
        public bool IsPasswordFocused { get; set; }
        public bool IsRepeatPasswordFocused { get; set; }
        public bool IsLicenseFocused { get; set; }

        internal ValidationResult ValidationResult
        {
            get
            {
                return _validationResult;
            }
            set
            {
                // A null value is ignored when nothing is stored. A non-null one is ignored when
                // it is the same object or Equals the stored one, which avoids repeated
                // notifications.
                if (value == null)
                {
                    if (_validationResult == null)
                    {
                        return;
                    }
                }
                else
                {
                    if (ReferenceEquals(value, _validationResult) || (value.Equals(_validationResult)))
                    {
                        return;
                    }
                }
                _validationResult = value;
                Notify(() => this.IsValid);
                // Focus flags are re-announced only on failure, so the view can move focus to the
                // field the failing check flagged.
                if (_validationResult != null)
                {
                    NotifyAllFocusProperties();
                }
            }
        }

        private bool IsAuthorizationCodeChecked { get; set; }

        #endregion

        #region ROUTING methods

        public override InitWizardBaseVM GetNextViewModel()
        {
            // Invalid input keeps the wizard on this page without contacting the server.
            if (!IsValid)
            {
                return this;
            }
            IsBusy = true;
            ActionsEnabled = false;
            FeedbackText = Resources.SignUpContactingBravaza;

            // These notifications are raised explicitly so the view shows the busy state and
            // message before the background work starts.
            Notify(() => this.IsBusy);
            Notify(() => this.IsValid);
            Notify(() => this.FeedbackText);
            Notify(() => this.ValidationResult);

            // Account creation runs off the calling thread, and the continuation runs only if that
            // task ends faulted. This page is returned either way; CreateAndInitializeUser moves
            // to VerifyEmailVM itself.
            Task.Factory.StartNew(CreateAndInitializeUser)
                        .ContinueWith(SignUpError, TaskContinuationOptions.OnlyOnFaulted);
            return this;
        }

        private void SignUpError(Task task)
        {
            try
            {
                if (task == null)
                {
                    return;
                }
                var ex = task.Exception;
                if (ex == null)
                {
                    return;
                }
                // IsValid is set false before the exception is inspected and again in finally, so
                // the page ends invalid whichever branch returns.
                IsValid = false;
                if (ex.InnerExceptions == null || ex.InnerExceptions.Count == 0)
                {
                    Log.Error("AggregateException when creating user: ", ex);
                    FeedbackText = Resources.SignUpUnknownError;
                    return;
                }
                // Only the first inner exception is examined: a CommunicationException gets the
                // communication message and anything else the generic one.
                var innerException = ex.InnerExceptions[0];
                if (innerException is CommunicationException)
                {
                    Log.Error("CommunicationException when signing up: ", innerException);
                    FeedbackText = Resources.SignUpCommunicationError;
                    return;
                }
                if (innerException != null)
                {
                    Log.Error("Exception when signing up: ", innerException);
                    FeedbackText = Resources.SignUpUnknownError;
                }
            }
            finally
            {
                IsValid = false;
                IsBusy = false;
                Notify(() => this.IsValid);
                Notify(() => this.IsBusy);
            }
        }

        private void CreateAndInitializeUser()
        {
            try
            {
                byte[] privateKey;
                // CreateUser fills _userConfig through its out parameter, which the UserConfig
                // property then exposes.
                CreateUser(out privateKey);
                _initService = ZenneRoInitializationService.Instance;
                var credential = LoginVM.GetCredentialFromUsername(this.Username, _initService.AvailableUsername);
                // Copy gives the credential its own SecureString instead of sharing the bound
                // Password instance.
                credential.SecurePassword = Password.Copy();
                credential.StorePassword = credential.StoreUsername = true;
                _initService.UserInit(this, credential);
                FeedbackText = string.Empty;
                IsValid = true;
                // Navigation happens only when every step above returns without throwing. Any
                // exception skips it and leaves feedback text set and IsValid false.
                MoveAsyncToNextPage(new VerifyEmailVM(this));
            }
            catch (CommunicationException e)
            {
                Log.Error("CommunicationException when creating user:", e);
                FeedbackText = Resources.SignUpCommunicationError;
                IsValid = false;
            }
            catch (Exception e)
            {
                Log.Error("Exception when creating user:", e);
                FeedbackText = Resources.SignUpUnknownError;
                IsValid = false;
            }
            finally
            {
                // Busy is cleared and the actions enabled again on success and on failure alike.
                IsBusy = false;
                ActionsEnabled = true;
            }
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            // Back always leads to the bootstrapper's first-time page.
            return AppBootstrapper.FirstTimeVM;
        }

        public override void Validate()
        {
            SetAllNonFocused();
            FeedbackText = string.Empty;
            // The field is cleared directly, bypassing the setter, so no IsValid notification is
            // raised here; a failure set afterwards through the setter is compared against null.
            _validationResult = null;
            if (ValidateUserInput())
            {
                // The server is contacted only when every local rule passes.
                CheckEmailAddress();
            }
        }

        #endregion

        #region PUBLIC Methods

        public void CreateUser(out byte[] privateKey)
        {
            // All collected input, including the invitation code and _customer, goes into one
            // UserFactory call whose outputs are the user's configuration and private key.
            BravazaAppContextFactory.AppContext.UserFactory.CreateUser(_customer, Username, Password, FirstName, LastName, SecretQuestion, SecretAnswer, AuthorizationCode, out _userConfig, out privateKey);
        }

        public void Clear()
        {
            // Fields are reset directly, so no change notifications are raised. Received and
            // authorization codes become empty strings, while the secret answer and password
            // become null.
            _user = new User();
            _secretAnswer = null;
            _receivedCode = String.Empty;
            _password = null;
            _customer = null;
            _licenseAgreed = false;
            _authorizationCode = String.Empty;
        }

        public ITemporaryKeyResponse SetNewPassword()
        {
            return _user.ResetPasswordWithAnswer(Username, Password, SecretAnswer, ReceivedCode);
        }

        public void RemoveTemporaryKey()
        {
            _user.RemoveTemporaryKey();
        }

        internal bool CheckEmailAddress()
        {
            // Runs synchronously on the caller's thread. On success busy and feedback are cleared
            // and true is returned.
            IsBusy = true;
            FeedbackText = Resources.WizardSignupContactServer;
            try
            {
                UserFactory.Instance.CheckAndResolveCustomer(Username);
                IsBusy = false;
                FeedbackText = string.Empty;
            }
            catch (FaultException fe) // Problem with username on server
            {
                IsBusy = false;
                IsUsernameFocused = true;
                // Known server codes map to specific messages, and any other code shows the
                // server's own message. Every case flags the username field for focus and returns
                // false.
                switch (fe.Code)
                {
                    case FaultException.InvalidEmail:
                        FeedbackText = Resources.NewUserWizardInvalidEmailText;
                        ValidationResult = new ValidationResult(false, Resources.NewUserWizardInvalidEmailText);
                        return false;
                    case FaultException.EmailAlreadyRegistered:
                        FeedbackText = Resources.NewUserWizardEmailAlreadyUsed;
                        ValidationResult = new ValidationResult(false, Resources.NewUserWizardEmailAlreadyUsed);
                        return false;
                    case FaultException.EmailPending:
                        FeedbackText = Resources.NewUserWizardRegistrationAwaitsVerification;
                        ValidationResult = new ValidationResult(false, Resources.NewUserWizardRegistrationAwaitsVerification);
                        return false;
                    default:
                        FeedbackText = fe.Message;
                        ValidationResult = new ValidationResult(false, fe.Message);
                        return false;
                }
            }

            catch (ProtocolException pe) // http not 200
            {
                IsBusy = false;
                IsUsernameFocused = true;
                // An HTTP protocol error from the underlying WebException is reported as an
                // invalid e-mail; other protocol failures get the generic message.
                if (pe.InnerException is WebException && ((WebException)pe.InnerException).Status == WebExceptionStatus.ProtocolError)
                {
                    FeedbackText = Resources.NewUserWizardInvalidEmailText;
                    ValidationResult = new ValidationResult(false, Resources.NewUserWizardInvalidEmailText);
                }
                else
                {
                    FeedbackText = Resources.SignUpUnknownError;
                    ValidationResult = new ValidationResult(false, Resources.SignUpUnknownError);
                }
                return false;
            }
            catch (Exception)
            {
                IsBusy = false;
                // Any other exception flags the first-name field for focus, not the username.
                IsFirstNameFocused = true;
                FeedbackText = Resources.SignUpUnknownError;
                ValidationResult = new ValidationResult(false, Resources.SignUpUnknownError);

                return false;
            }

            return true;
        }

        internal void CheckAndResolveCustomer(string email)
        {
            UserFactory.Instance.CheckAndResolveCustomer(email);
        }

        #endregion

        internal void CheckInvitationCode(string invitationCode)
        {
            // Assigning through the property clears the checked flag only when the code differs,
            // so an unchanged code is checked with the server at most once.
            AuthorizationCode = invitationCode;
            if (IsAuthorizationCodeChecked)
            {
                return;
            }
            try
            {
                IsAuthorizationCodeValid = UserFactory.Instance.CheckInvitationCode(AuthorizationCode);
            }
            catch (Exception)
            {
                // A failing server call counts as an invalid code, and the code is still marked as
                // checked.
                IsAuthorizationCodeValid = false;
            }
            IsAuthorizationCodeChecked = true;
        }

        #region Private Methods

        private bool ValidateUserInput()
        {
            // Checks run in a fixed order: first name, last name, e-mail present, e-mail format,
            // password present, password length, passwords equal, license. The first failure sets
            // one focus flag, FeedbackText and ValidationResult, then returns false.
            var firstNameRule = User.Rules[UserRule.FirstName];
            var vRes = firstNameRule.Validate(FirstName, CultureInfo.CurrentUICulture);
            if (!vRes.IsValid)
            {
                this.IsFirstNameFocused = true;
                FeedbackText = Resources.WizardSignupFirstnameRequired;
                ValidationResult = vRes;
                return false;
            }
            var lastNameRule = User.Rules[UserRule.LastName];
            vRes = lastNameRule.Validate(LastName, CultureInfo.CurrentUICulture);
            if (!vRes.IsValid)
            {
                this.IsLastNameFocused = true;
                this.FeedbackText = Resources.WizardSignupLastnameRequired;
                ValidationResult = vRes;
                return false;
            }
            if (String.IsNullOrEmpty(Username))
            {
                this.IsUsernameFocused = true;
                this.FeedbackText = Resources.WizardSignupEmailRequired;
                ValidationResult = new ValidationResult(false, Resources.WizardSignupEmailRequired);
                return false;
            }
            var emailRule = User.Rules[UserRule.Email];
            vRes = emailRule.Validate(Username, CultureInfo.CurrentUICulture);
            if (!vRes.IsValid)
            {
                this.IsUsernameFocused = true;
                // The e-mail rule's own error content becomes the feedback text.
                FeedbackText = vRes.ErrorContent.ToString();
                ValidationResult = vRes;
                return false;
            }
            // A null or empty password gets its own message, separate from a too-short one.
            if (Password == null || Password.GetBytes().Length == 0)
            {
                this.IsPasswordFocused = true;
                this.FeedbackText = Resources.WizardSignupPasswordRequired;
                ValidationResult = new ValidationResult(false, Resources.WizardSignupPasswordRequired);
                return false;
            }
            // SecureString.Length counts characters, so with a limit of 8 a 7-character password
            // fails here and an 8-character one passes.
            if (Password.Length < ValidationConstants.PasswordLength)
            {
                this.IsPasswordFocused = true;
                this.FeedbackText = Resources.WizardSignupPasswordTooShort;
                ValidationResult = new ValidationResult(false, Resources.WizardSignupPasswordTooShort);
                return false;
            }
            if (IsPasswordsEqual(Password, RepeatPassword) == false)
            {
                this.IsRepeatPasswordFocused = true;
                this.FeedbackText = Resources.WizardSignupPasswordsDiffer;
                ValidationResult = new ValidationResult(false, Resources.WizardSignupPasswordsDiffer);
                return false;
            }
            if (LicenseAgreed == false)
            {
                this.IsLicenseFocused = true;
                FeedbackText = Resources.WizardSignupLicenseNotAgreed;
                ValidationResult = new ValidationResult(false, Resources.WizardSignupLicenseNotAgreed);
                return false;
            }

            return true;
        }

        private void SetAllNonFocused()
        {
            // All six flags are cleared before validation so that only the field of the next
            // failure ends up focused.
            this.IsFirstNameFocused = false;
            this.IsLastNameFocused = false;
            this.IsUsernameFocused = false;
            this.IsPasswordFocused = false;
            this.IsRepeatPasswordFocused = false;
            this.IsLicenseFocused = false;
            NotifyAllFocusProperties();
        }

        private void NotifyAllFocusProperties()
        {
            Notify(() => this.IsUsernameFocused);
            Notify(() => this.IsLastNameFocused);
            Notify(() => this.IsFirstNameFocused);
            Notify(() => this.IsPasswordFocused);
            Notify(() => this.IsRepeatPasswordFocused);
            Notify(() => this.IsLicenseFocused);
        }

        /// <summary>
        /// Either password being null makes them unequal. The byte arrays are compared by length
        /// first, so arrays of lengths 6 and 8 fail at once, then element by element, returning at
        /// the first difference.
        /// </summary>
        private bool IsPasswordsEqual(SecureString password, SecureString repeatPassword)
        {
            if (password == null || repeatPassword == null)
            {
                return false;
            }
            var passwordBytes = password.GetBytes();
            var repeatPasswordBytes = repeatPassword.GetBytes();
            if (passwordBytes.Length != repeatPasswordBytes.Length)
            {
                return false;
            }
            for (var i = 0; i < passwordBytes.Length; i++)
            {
                if (!passwordBytes[i].Equals(repeatPasswordBytes[i]))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }

    public class MockUserInfoVm : UserInfoVM
    {
        /// <summary>
        /// Fills every sign-up field with fixed sample values and a new GUID session id. The
        /// property setters run, so setting FirstName and LastName also sets HasUnsavedChanges.
        /// </summary>
        public MockUserInfoVm()
        {
            FirstName = "Ola";
            LastName = "Hansen";
            Username = "olah";
            SecretAnswerPlain = "Mitt hemmlige svar!";
            SecretQuestion = "Mitt hemmelige spørsmål!";
            LicenseAgreed = true;
            IsRenameMode = false;
            SessionId = GuidFactory.CreateNewGuid().ToString();
        }
    }
}

/*
 * Drives the page where the user enters the secret answer, the emailed code and a new password,
 * then resets the password on the server and logs on with it. Validate checks the inputs in a
 * fixed order and marks the first missing one for focus. GetNextViewModel then starts
 * SetNewPasswordAction on a background task. That action calls TrySetNewPassword, and only after
 * the server accepts the reset does it log on through a fresh LoginVM and move to the page chosen
 * by ChooseCloudServiceVM. The passwords and their match state are set only through
 * PasswordChanged and PasswordMatches, and the Is...Focused flags tell the view which field should
 * take focus.
 */
namespace ZenneRo.ViewModels
{
    using System.Security;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Windows.Input;
    using Bravaza.Model;
    using Bravaza.Model.Exceptions;
    using Bravaza.Model.UserContact;
    using Bravaza.Services;
    using ZenneRo.Properties;

    /// <summary>
    /// The main page of the change password wizard, where the user can input the new password.
    /// </summary>
    public sealed class ChangePasswordMainPageVM : InitWizardBaseVM
    {
        private readonly User _user;

        private string _secretQuestion;

        private bool _matches;

        private SecureString _secretAnswer;

        private string _receivedCode;

        /// <summary>
        /// The timer fires once, 2000 ms after construction, since the Infinite period stops any
        /// repeat. It then clears the feedback and resets IsValid from a thread-pool thread, and
        /// Notify forwards those events to the GUI dispatcher.
        /// </summary>
        private Timer _removeFeedbackTextTimer;

        /// <summary>
        /// This page returns this flag as CanGoNext in place of the base rule, so Next follows this
        /// flag during the reset call rather than following IsBusy.
        /// </summary>
        private bool _canGoNext = true;

        public ChangePasswordMainPageVM(User user, string secretQuestion)
        {
            this._user = user;
            this.SecretQuestion = secretQuestion;

            // removes the feedback message after a few seconds
            this._removeFeedbackTextTimer = new Timer(
                new TimerCallback(
                    state =>
                    {
                        FeedbackText = string.Empty;
                        IsValid = true;
                        Notify(() => FeedbackText);
                        Notify(() => HasFeedback);
                        Notify(() => IsValid);
                    }),
                    null,
                    2000,
                    Timeout.Infinite);
        }

        public SecureString SecretAnswer
        {
            get
            {
                return this._secretAnswer;
            }
            set
            {
                this._secretAnswer = value;
                Notify(() => SecretAnswer);
                Notify(() => SecretAnswerPlain);
            }
        }

        /// <summary>
        /// Gives a plain-text view of the same SecureString. Both setters replace the stored answer
        /// and raise events for both properties, so either binding stays current.
        /// </summary>
        public string SecretAnswerPlain
        {
            get
            {
                if (this._secretAnswer != null)
                {
                    return this._secretAnswer.Unwrap();
                }

                return null;
            }
            set
            {
                this._secretAnswer = value.ToSecureString();
                Notify(() => SecretAnswer);
                Notify(() => SecretAnswerPlain);
            }
        }

        public override bool ActionsEnabled
        {
            get { return true; }
        }

        public override bool CanGoNext
        {
            get { return this._canGoNext; }
        }

        public string ReceivedCode
        {
            get
            {
                return this._receivedCode;
            }
            set
            {
                this._receivedCode = value;
                Notify(() => ReceivedCode);
            }
        }

        public string ChangePasswordEmailedTo
        {
            get { return string.Format(Resources.ChangePasswordEmailedTo, this._user.Name); }
        }

        public string SecretQuestion
        {
            get { return this._secretQuestion; }
            private set { this._secretQuestion = value; }
        }

        public SecureString Password { get; private set; }

        public bool IsAnswerFocused { get; set; }

        public bool IsCodeFocused { get; set; }

        public bool IsPasswordFocused { get; set; }

        public bool IsRepeatPasswordFocused { get; set; }

        public override string WizardTitle { get { return Resources.ChangePasswordMainPageHeader; } }

        /// <summary>
        /// Holds the second password entry as passed to PasswordChanged; whether the two entries
        /// match arrives separately through PasswordMatches.
        /// </summary>
        private SecureString Password2 { get; set; }

        public override void Validate()
        {
            // Clears every focus flag first, so at most one field is marked for focus after the
            // checks below.
            SetAllNonFocused();

            // The checks run in the order answer, code, password, match, and only the first
            // failure is reported. Example: with the answer given and both the code and the
            // password empty, the page shows the missing-code message and focuses the code field.
            if (this.SecretAnswer == null || this.SecretAnswer.Length == 0)
            {
                FeedbackText = Resources.ChangePasswordAnswerMandatory;
                IsAnswerFocused = true;
                IsValid = false;
            }
            else if (string.IsNullOrEmpty(this.ReceivedCode))
            {
                FeedbackText = Resources.ChangePasswordMissingCode;
                IsCodeFocused = true;
                IsValid = false;
            }
            else if (this.Password == null || this.Password.Length == 0)
            {
                FeedbackText = Resources.ChangePasswordMissingPassword;
                IsPasswordFocused = true;
                IsValid = false;
            }
            else if (!this._matches)
            {
                FeedbackText = Resources.ChangePasswordNotMatch;
                IsPasswordFocused = true;
                IsValid = false;
            }
            else
            {
                FeedbackText = string.Empty;
                IsValid = true;
            }

            NotifyAllFocusProperties();
            Notify(() => IsValid);
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            if (!IsValid)
            {
                return this;
            }

            IsBusy = true;
            FeedbackText = Resources.ChangePasswordMainPageContactingBravaza;
            Notify(() => IsBusy);
            Notify(() => IsValid);
            // The wait cursor is cleared again in the finally block of SetNewPasswordAction or by
            // WizardTaskError.
            Mouse.OverrideCursor = Cursors.Wait;

            Task.Factory.StartNew(SetNewPasswordAction)
                .ContinueWith(WizardTaskError, TaskContinuationOptions.OnlyOnFaulted);

            return this;
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            // Returns a new email page, so the username typed earlier is not carried back.
            return new ChangePasswordEmailPageVM();
        }

        public override string NextButtonCaption
        {
            get { return Resources.ChangePasswordChangeButtonText; }
        }

        public void PasswordChanged(SecureString password1, SecureString password2)
        {
            Password = password1;
            Password2 = password2;
        }

        public void PasswordMatches(bool matches)
        {
            this._matches = matches;
        }

        public void GotoMailbox()
        {
            TryShowMailbox();
        }

        private void SetAllNonFocused()
        {
            IsCodeFocused = false;
            IsAnswerFocused = false;
            IsPasswordFocused = false;
            IsRepeatPasswordFocused = false;
            NotifyAllFocusProperties();
        }

        private void NotifyAllFocusProperties()
        {
            Notify(() => IsAnswerFocused);
            Notify(() => IsCodeFocused);
            Notify(() => IsPasswordFocused);
            Notify(() => IsRepeatPasswordFocused);
        }

        private void SetNewPasswordAction()
        {
            LoginVM login = new LoginVM();
            try
            {
                // A failed reset has already set its own feedback and focus, so the action just
                // stops; the finally block still ends the busy state.
                if (!this.TrySetNewPassword())
                {
                    return;
                }

                // log on with the new password
                var failedAttempt = login.LogOn(this._user.Name, Password, null);

                // LogOn returns null on success; otherwise its value carries the error message
                // shown here, and the wizard stays on this page.
                if (failedAttempt != null)
                {
                    FeedbackText = failedAttempt.Value.ErrorMessage;
                    NotifyAllFocusProperties();
                }
                else
                {
                    FeedbackText = Resources.ChangePasswordChanged;
                    IsValid = true;
                    NotifyAllFocusProperties();
                    Notify(() => IsValid);
                    InvokeInGuiDispatcher(
                        new GuiOperation(
                            () =>
                            {
                                // Choosing the next page and moving to it both happen
                                // synchronously on the GUI dispatcher.
                                var nextPage = ChooseCloudServiceVM.GetDropboxOrFinishedVM();
                                MoveAsyncToNextPage(nextPage);
                            }));
                }
            }
            finally
            {
                // Mouse.OverrideCursor is a WPF UI setting, so it is reset through the GUI
                // dispatcher, while Notify marshals the IsBusy events by itself.
                this.InvokeInGuiDispatcher(new GuiOperation(() => Mouse.OverrideCursor = null));
                IsBusy = false;
                Notify(() => IsBusy);
            }
        }

        private bool TrySetNewPassword()
        {
            try
            {
                // Next reports false while the reset request is in flight.
                this._canGoNext = false;
                Notify(() => CanGoNext);
                ITemporaryKeyResponse response = this._user.ResetPasswordWithAnswer(
                    this._user.Name,
                    this.Password,
                    this._secretAnswer,
                    this.ReceivedCode);

                // A null response means the server accepted the new password; any other response
                // carries a localized message and names the input that failed.
                if (response == null)
                {
                    return true;
                }
                else
                {
                    FeedbackText = response.LocalizedMessage;
                    IsValid = false;
                    this._canGoNext = true;
                    
                    // FailureSource picks the field to focus: a wrong answer focuses the answer
                    // field and a wrong code focuses the code field. Other sources set no focus
                    // here, and the finally block then focuses the answer field unless the code
                    // field already holds focus.
                    if (response.FailureSource == FailureSourceType.AnswerSecretQuestion)
                    {
                        IsAnswerFocused = true;
                    }
                    else if (response.FailureSource == FailureSourceType.AuthenticationCode)
                    {
                        IsCodeFocused = true;
                    }

                    Notify(() => CanGoNext);

                    return false;
                }
            }
            catch (FaultException ex)
            {
                // Builds the server-error text, a line break, then the message with the code in
                // parentheses. Example: message Denied with code 42 ends in the line Denied (42).
                this._canGoNext = true;
                Notify(() => CanGoNext);
                FeedbackText = string.Format("{0}\n{1} ({2})", Resources.ServerError, ex.Message, ex.Code);
                IsValid = false;

                return false;
            }
            catch (NoEncryptionKeyException)
            {
                // A missing private key gets its own message but leaves the page marked valid.
                this._canGoNext = true;
                Notify(() => CanGoNext);
                FeedbackText = Resources.ChangePasswordNoPrivateKey;
                IsValid = true;

                return false;
            }
            finally
            {
                // Runs on every path. Next is enabled again and the answer field gets focus,
                // unless a wrong code put the focus on the code field above.
                this._canGoNext = true;
                IsAnswerFocused = !IsCodeFocused;
                NotifyAllFocusProperties();
                Notify(() => IsValid);
            }
        }
    }
}

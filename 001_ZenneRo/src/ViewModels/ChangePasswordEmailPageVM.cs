/*
 * Runs the first step of the password change wizard. It checks that a username was typed, then
 * asks the server for that user's secret question on a background task. On success it hands the
 * user and the question to the main password page. GetNextViewModel always returns this same page,
 * and the move to the next page happens later through MoveAsyncToNextPage. A failure becomes
 * localized feedback text, marks the page invalid and puts focus back on the username field.
 */
namespace ZenneRo.ViewModels
{
    using System;
    using System.Net;
    using System.Security;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Bravaza.Model;
    using Bravaza.Model.Exceptions;
    using Bravaza.Services;
    using ZenneRo.Properties;

    public class ChangePasswordEmailPageVM : InitWizardBaseVM
    {
        /// <summary>
        /// FetchSecretQuestion compares the fault code against this value to choose the 'username
        /// does not exist' message.
        /// </summary>
        private const int UserNotExist = 1001;
        /// <summary>
        /// These texts are matched as message prefixes, so server text that continues after them
        /// still matches.
        /// </summary>
        private const string SecretAnswerNotProvided = "User has not included secret answer";
        private const string SecondaryPrivateKeyNotProvided = "User has not uploaded a secondary encrypted private key";

        private string _secretQuestion;

        private User _user;

        private bool _actionsEnabled = true;
                      
        public bool IsUsernameFocused { get; set; }

        /// <summary>
        /// Replaces the base rule (enabled when not busy) with a separately stored flag; the setter
        /// raises an event only on a real change.
        /// </summary>
        public override bool ActionsEnabled
        {
            get { return _actionsEnabled; }

            protected set
            {
                if (value == _actionsEnabled)
                {
                    return;
                }

                _actionsEnabled = value;
                Notify(() => ActionsEnabled);
            }
        }

        public string Username { get; set; }

        public override string WizardTitle { get { return Resources.ChangePasswordEmailPageHeader; } }

        public override void Validate()
        {
            IsValid = true;

            // Only null or empty text fails here; a whitespace-only username passes and goes to
            // the server.
            if (string.IsNullOrEmpty(Username))
            {
                FeedbackText = Resources.ChangePasswordEmailMissing;
                IsValid = false;
            }

            Notify(() => IsValid);
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            // IsValid starts true, so this check only holds the page back after Validate has found
            // a problem.
            if (!IsValid)
            {
                return this;
            }

            IsBusy = true;
            FeedbackText = Resources.ChangePasswordEmailPageContactingBravaza;
            Notify(() => IsBusy);
            Notify(() => IsValid);

            // The fetch runs on a thread-pool task, and WizardTaskError runs only if that task
            // faults.
            Task.Factory.StartNew(FetchSecretQuestionAction)
                .ContinueWith(WizardTaskError, TaskContinuationOptions.OnlyOnFaulted);

            return this;
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            return new LoginVM();
        }

        private bool FetchSecretQuestion()
        {
            try
            {
                this._user = new User { Name = this.Username };
                // Wait rethrows any failure of the server call wrapped in an AggregateException,
                // which is why the handler below inspects InnerException.
                Task.Factory.StartNew(() => { this._secretQuestion = this._user.GetSecretQuestion(); }).Wait();

                return true;
            }
            catch (AggregateException ex)
            {
                Log.Error("Failed to fetch secret question", ex);
                string error = string.Empty;

                // The name is fully qualified because System.ServiceModel, also imported here, has
                // its own FaultException. A fault whose code and message match none of the
                // branches leaves error empty, so the feedback text is cleared.
                if (ex.InnerException is Bravaza.Model.Exceptions.FaultException)
                {
                    var fault = ex.InnerException as Bravaza.Model.Exceptions.FaultException;

                    if (fault.Code == UserNotExist)
                    {
                        error = Resources.ChangePasswordUsernameNotExist;
                    }
                    else if (fault.Message.StartsWith(SecretAnswerNotProvided))
                    {
                        error = Resources.ChangePasswordSecretAnswerNotProvided;
                    }
                    else if (fault.Message.StartsWith(SecondaryPrivateKeyNotProvided))
                    {
                        error = Resources.ChangePasswordSecretAnswerNotProvided;
                    }
                }
                else if (ex.InnerException is WebException)
                {
                    error = Resources.UserInfoVmServerCommunication;
                }
                else
                {
                    error = Resources.WizardUnknownError;
                }

                FeedbackText = error;
                this.IsValid = false;
                this.IsUsernameFocused = true;
                Notify(() => IsValid);
                Notify(() => IsUsernameFocused);                

                return false;
            }
            finally
            {
                IsBusy = false;
                Notify(() => IsBusy);
            }
        }

        private void FetchSecretQuestionAction()
        {
            // The whole fetch, including the server round trip, runs inside one synchronous call
            // on the GUI dispatcher, so the feedback and focus changes made by FetchSecretQuestion
            // happen on the GUI thread.
            this.InvokeInGuiDispatcher(
                new GuiOperation(
                    () =>
                    {
                        FeedbackText = string.Empty;
                        Mouse.OverrideCursor = null;

                        if (FetchSecretQuestion())
                        {
                            FeedbackText = Resources.ChangePasswordVerificationCodeSent;
                            IsValid = true;
                            IsBusy = false;
                            Notify(() => IsValid);
                            Notify(() => IsBusy);

                            // The next page receives this page's User and the fetched question;
                            // nothing happens here if no NextNavigator was set.
                            MoveAsyncToNextPage(new ChangePasswordMainPageVM(this._user, this._secretQuestion));
                        }
                    }));
        }
    }
}

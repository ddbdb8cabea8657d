using System;
using System.Security;
using Bravaza.Services;
using Bravaza.Model;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Sign-up page for a secret question and its answer, with which the user can reset a
    /// forgotten password.
    /// </summary>
    public class EnablePasswordRecoveryVM : InitWizardBaseVM
    {
        private readonly SecureString _password;

        /// <summary>
        /// The password is held so it can be passed on with the secret answer when recovery is
        /// enabled.
        /// </summary>
        public EnablePasswordRecoveryVM(SecureString password)
        {
            _password = password;
        }

        public string SecretQuestion { get; set; }

        public string SecretAnswerPlain { get; set; }

        public override string WizardTitle
        {
            get { return Resources.EnablePasswordRecoveryPageHeader; }
        }

        public override string NextButtonCaption
        {
            get { return Resources.EnablePasswordRecoveryButton; }
        }

        public override bool CanGoBack
        {
            get { return false; }
        }

        public void SecretAnswerChanged(string answer)
        {
            SecretAnswerPlain = answer;
        }

        public override void Validate()
        {
            // The question is checked before the answer, so only the first missing field is
            // reported.
            if (string.IsNullOrEmpty(SecretQuestion))
            {
                FeedbackText = Resources.EnablePasswordRecoveryEmptyQuestion;
                IsValid = false;
            }
            else if (string.IsNullOrEmpty(SecretAnswerPlain))
            {
                FeedbackText = Resources.EnablePasswordRecoveryEmptyAnswer;
                IsValid = false;
            }
            else
            {
                ClearStatus();
            }
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            // Validate must have run first; while the page is invalid the wizard stays on it.
            if (!IsValid)
            {
                return this;
            }

            try
            {
                // The plain answer becomes a SecureString only here, at the call.
                BravazaAppContextFactory.AppContext.CurrentUser.EnablePasswordRecovery(SecretQuestion, _password, SecretAnswerPlain.ToSecureString());
            }
            catch (Exception e)
            {
                // Any failure keeps the user on this page with a general error message.
                Log.Warn("Failed to enable password recovery", e);
                FeedbackText = Resources.WizardUnknownError;
                return this;
            }

            return ChooseCloudServiceVM.GetDropboxOrFinishedVM();
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            // This page has no previous page, matching CanGoBack being false.
            return null;
        }
    }
}

using System;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Sign-up page waiting for the new account's e-mail address to be verified. Next signs in with
    /// the new account; the server refuses an address not verified yet, and the page stays.
    /// </summary>
    public class VerifyEmailVM : InitWizardBaseVM
    {
        /// <summary>
        /// Server fault code for a user whose e-mail address is not verified.
        /// </summary>
        private const int UnverifiedUser = 3014;

        private readonly UserInfoVM _userInfo;

        public VerifyEmailVM(UserInfoVM userInfo)
        {
            _userInfo = userInfo;
        }

        public string VerifyEmailText
        {
            get { return Resources.WizardVerifyEmailFirstStart + _userInfo.Username + Resources.WizardVerifyEmailFirstEnd; }
        }

        public override string WizardTitle
        {
            get { return Resources.WizardVerifyEmailTitle; }
        }

        public override string NextButtonCaption
        {
            get { return Resources.WizardVerifyEmailNextBtn; }
        }

        public override bool CanGoBack
        {
            get { return false; }
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            try
            {
                User.PerformLogin(_userInfo.Username, _userInfo.Password);
            }
            catch (FaultException fex)
            {
                Log.Info("Sign-in after sign-up failed", fex);
                FeedbackText = fex.Code == UnverifiedUser ? Resources.WizardVerifyEmailFaultInfo : Resources.WizardVerifyEmailExceptionInfo;
                return this;
            }
            catch (Exception e)
            {
                Log.Warn("Sign-in after sign-up failed", e);
                FeedbackText = Resources.WizardVerifyEmailExceptionInfo;
                return this;
            }

            ClearStatus();
            return new EnablePasswordRecoveryVM(_userInfo.Password);
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            return null;
        }
    }
}

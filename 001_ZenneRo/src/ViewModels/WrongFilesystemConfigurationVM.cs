using System.Windows;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Shown when the encrypted folder in the cloud folder is not this user's. With relinking, Next
    /// goes back to choose the cloud service; without, Next ends the program.
    /// </summary>
    public class WrongFilesystemConfigurationVM : InitWizardBaseVM
    {
        private readonly bool _canRelink;

        public WrongFilesystemConfigurationVM(bool canRelink)
        {
            _canRelink = canRelink;
        }

        public string Message
        {
            get { return Resources.WrongFilesystemConfigurationMessage; }
        }

        public override string WizardTitle
        {
            get { return Resources.WrongFilesystemConfigurationTitle; }
        }

        public override string NextButtonCaption
        {
            get { return _canRelink ? Resources.WizardButtonRelink : Resources.WizardButtonExit; }
        }

        public override bool CanGoBack
        {
            get { return false; }
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            if (_canRelink)
            {
                return new ChooseCloudServiceVM();
            }

            Application.Current.Shutdown();
            return this;
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            return null;
        }
    }
}

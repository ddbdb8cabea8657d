using System.Windows;
using Bravaza.Model;
using ZenneRo.Dialogs;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Shown when the encrypted folder in the cloud folder is not this user's. With relinking, Next
    /// asks in WrongUserDialog: Delete or Merge go on to the ready page, Log out signs the user
    /// out and goes back to the sign-in page; without, Next ends the program.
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
                var context = BravazaAppContextFactory.AppContext;
                if (new WrongUserDialog { DataContext = new WrongUserDialogVM() }.ShowDialog() == true)
                {
                    return new BravazaReadyVM(context.LocalFsProvider);
                }
                context.CurrentUser.Logout();
                return new LoginVM();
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

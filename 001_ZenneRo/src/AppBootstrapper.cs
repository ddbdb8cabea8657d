using System.IO;
using System.Threading.Tasks;
using Bravaza.Model;
using Bravaza.Model.Filesystem;
using log4net;
using ZenneRo.Initialization;
using ZenneRo.Properties;
using ZenneRo.ViewModels;

namespace ZenneRo
{
    /// <summary>
    /// The program's start after App: application init once, the wizard or the sign-in with the
    /// remembered credential, then the main window, the work folder's lock and the synchronizer.
    /// </summary>
    public static partial class AppBootstrapper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AppBootstrapper));

        private static FirstTimeVM _firstTimeVM;

        /// <summary>
        /// The first wizard page; it holds the application init.
        /// </summary>
        public static FirstTimeVM FirstTimeVM
        {
            get { return _firstTimeVM ?? (_firstTimeVM = new FirstTimeVM()); }
        }

        /// <summary>
        /// True when the encrypted folder is not the signed-in user's: it holds a verify file
        /// naming another user. A folder without one is marked as the user's.
        /// </summary>
        internal static bool VerifyEncryptedAreaAccess(out FailedLoginAttempt? attempt)
        {
            var context = BravazaAppContextFactory.AppContext;
            var verifyFile = Path.Combine(context.LocalFsProvider.EncryptedDirectory.FullName, Filenames.VerifyDotBravaza);
            var userGuid = context.CurrentUser.Guid.ToString();
            if (!File.Exists(verifyFile))
            {
                File.WriteAllText(verifyFile, userGuid);
            }

            if (File.ReadAllText(verifyFile).Trim() == userGuid)
            {
                attempt = null;
                return false;
            }

            Log.WarnFormat("The encrypted folder {0} belongs to another user", context.LocalFsProvider.EncryptedDirectory.FullName);
            attempt = new FailedLoginAttempt
            {
                ShowErrorInMessageBox = true,
                ErrorMessage = Resources.LoginVmVerifyUserKeyBravazaFileFailed,
                MessageBoxTitle = Resources.LoginVmVerifyUserKeyBravazaFileTitle
            };
            return true;
        }

        /// <summary>
        /// The wizard's first page, or null when the remembered credential signs in and the cloud
        /// folder is ready. Without a remembered password the application init runs in the
        /// background while the first page shows; a failed init or an announced update shows the
        /// first page too, and a failed sign-in the sign-in page with its reason.
        /// </summary>
        private static InitWizardBaseVM GetFirstPage()
        {
            var credential = BaseInitializationService.GetKnownUsername();
            if (credential == null || credential.SecurePassword == null)
            {
                Task.Factory.StartNew(FirstTimeVM.InitializeBravaza);
                return FirstTimeVM;
            }

            FirstTimeVM.InitializeBravaza();
            if (!FirstTimeVM.InitService.IsApplicationInitialized || FirstTimeVM.UpdateAvailable)
            {
                return FirstTimeVM;
            }

            var login = new LoginVM(true) { Username = credential.DecryptedUsername };
            login.SetPassword(credential.SecurePassword);
            var failed = login.LogOn(login.Username, login.Password, null);
            if (failed != null)
            {
                login.FeedbackText = failed.Value.ErrorMessage;
                return login;
            }

            var next = ChooseCloudServiceVM.GetDropboxOrFinishedVM();
            if (!(next is BravazaReadyVM))
            {
                return next;
            }

            BravazaAppContextFactory.AppContext.LocalFsProvider.Initialize();
            return null;
        }
    }
}

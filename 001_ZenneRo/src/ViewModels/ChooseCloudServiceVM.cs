using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.CloudProvider.CloudConnect;
using ZenneRo.Properties;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Wizard page choosing the cloud service that keeps the encrypted folder. Dropbox is the one
    /// service offered; the generic choice is not available yet.
    /// </summary>
    public class ChooseCloudServiceVM : InitWizardBaseVM
    {
        private readonly DropboxProvider _dropbox = new DropboxProvider();

        public ChooseCloudServiceVM()
        {
            DropboxSelected = true;
        }

        public bool DropboxSelected { get; set; }

        public bool GenericSelected { get; set; }

        public override string WizardTitle
        {
            get { return Resources.ChooseCloudServiceTitle; }
        }

        /// <summary>
        /// With Dropbox installed and its folder there, Dropbox becomes the context's provider and
        /// the wizard goes on to the ready page; otherwise it shows this page, with the missing
        /// folder's message when Dropbox is installed.
        /// </summary>
        public static InitWizardBaseVM GetDropboxOrFinishedVM()
        {
            var dropbox = new DropboxProvider();
            if (dropbox.IsProviderReadyToUse())
            {
                return UseProvider(dropbox);
            }

            var page = new ChooseCloudServiceVM();
            if (dropbox.IsProviderInstalled)
            {
                page.Validate();
            }
            return page;
        }

        /// <summary>
        /// The generic choice, a missing Dropbox and a missing Dropbox folder each leave the page
        /// invalid with a message.
        /// </summary>
        public override void Validate()
        {
            if (GenericSelected || !DropboxSelected)
            {
                FeedbackText = Resources.OtherNotAvailableYetDetail;
                IsValid = false;
            }
            else if (!_dropbox.IsProviderInstalled)
            {
                FeedbackText = Resources.DropboxNotInstalledDetail;
                IsValid = false;
            }
            else if (!_dropbox.IsProviderReadyToUse())
            {
                FeedbackText = Bravaza.Model.Properties.Resources.DropboxMissingDirectoryError;
                IsValid = false;
            }
            else
            {
                ClearStatus();
            }
        }

        public override InitWizardBaseVM GetNextViewModel()
        {
            return IsValid ? UseProvider(_dropbox) : this;
        }

        public override InitWizardBaseVM GetPreviousViewModel()
        {
            return AppBootstrapper.FirstTimeVM;
        }

        private static InitWizardBaseVM UseProvider(ILocalFileSystemProvider provider)
        {
            BravazaAppContextFactory.AppContext.LocalFsProvider = provider;
            return new BravazaReadyVM(provider);
        }
    }
}

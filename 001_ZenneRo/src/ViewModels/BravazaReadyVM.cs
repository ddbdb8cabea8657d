/*
 * Final step of a setup wizard. It offers three options: take the tour, open the folder and start
 * automatically, all preset to true. GetNextViewModel applies them on finish: it initializes the
 * local file system provider, may divert to a configuration-error page, and asks for confirmation
 * when automatic start is off. It then opens the folder, registers the startup setting and saves a
 * setup-finished flag. A one-shot timer made in the constructor clears the feedback text and marks
 * the page valid two seconds later.
 */
using System;
using System.Threading;
using System.Windows;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.CloudProvider.CloudConnect;
using ZenneRo.UserControls;

namespace ZenneRo.ViewModels
{
	public class BravazaReadyVM : InitWizardBaseVM
	{
		private readonly ILocalFileSystemProvider _localFileSystemProvider;
		private System.Threading.Timer _removeFeedbackTextTimer;
		private bool _actionsEnabled = true;

		public BravazaReadyVM(ILocalFileSystemProvider localFileSystemProvider)
		{
			_localFileSystemProvider = localFileSystemProvider;
			TakeTour = true;
			OpenBravazaFolder = true;
			StartAutomatically = true;
			// Fires once, 2000 ms after construction (the period is Timeout.Infinite), on a
			// thread-pool thread. The callback raises its own notifications for FeedbackText,
			// HasFeedback and IsValid.
			_removeFeedbackTextTimer = new System.Threading.Timer(
					(state) =>
					{
						FeedbackText = String.Empty;
						IsValid = true;
						Notify(() => this.FeedbackText);
						Notify(() => this.HasFeedback);
						Notify(() => this.IsValid);
					}, null, 2000, Timeout.Infinite);
		}

		public bool TakeTour { get; set; }
		public bool OpenBravazaFolder { get; set; }
		public bool StartAutomatically { get; set; }

		public override bool ActionsEnabled
		{
			get
			{
				return _actionsEnabled;
			}
			protected set
			{
				// Unchanged values raise no notification.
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
				return String.Format(Properties.Resources.BravazaReadyTitle, BravazaAppContextFactory.AppContext.CurrentUser.FirstName);
			}
		}

		public override string NextButtonCaption
		{
			get
			{
				return Properties.Resources.BravazaReadyFinishButton;
			}
		}

		public override InitWizardBaseVM GetPreviousViewModel()
		{
			return new ChooseCloudServiceVM();
		}

		public override InitWizardBaseVM GetNextViewModel()
		{
			if (_localFileSystemProvider != null)
			{
				_localFileSystemProvider.Initialize();
			}

			FailedLoginAttempt? failedAttempt;
			// Only a DropboxProvider is checked. When VerifyEncryptedAreaAccess returns true, the
			// wizard goes to the wrong-configuration page instead of finishing, although
			// Initialize has already run by then.
			if (_localFileSystemProvider is DropboxProvider && AppBootstrapper.VerifyEncryptedAreaAccess(out failedAttempt))
			{
				return new WrongFilesystemConfigurationVM(true);
			}

			if (!StartAutomatically)
			{
				var messageBoxResult = MessageBox.Show(Properties.Resources.StartAutomaticallyWarningDetail,
					Properties.Resources.StartAutomaticallyWarningHeader,
					MessageBoxButton.OKCancel,
					MessageBoxImage.Exclamation, MessageBoxResult.OK);
				if (messageBoxResult == MessageBoxResult.Cancel)
				{
					// Cancel keeps the user on this page before anything is saved, so finishing
					// can be tried again.
					return this;
				}
			}

			if (OpenBravazaFolder)
			{
				DoOpenBravazaFolder();
			}


			// Set to run at startup here to finalize setup
			App.SetToRunAtStartup(StartAutomatically);
			// The folder is opened and the startup setting applied before this flag is written and
			// saved.
			BravazaAppContextFactory.AppContext.Configuration.SetProperty("/userconfig/setupfinished", "true");
			BravazaAppContextFactory.AppContext.Configuration.Save();

			// No next view model is returned once the setup flag has been saved.
			return null;
		}

		private static void DoOpenBravazaFolder()
		{
			var path = BravazaAppContextFactory.AppContext.BravazaPathSafe;
			System.Diagnostics.Process.Start("explorer.exe", "/e," + path.FullName);
		}

	}
}

/*
 * Error dialog shown while the app has no connection. It disables its owner, the main window,
 * while open, re-enables it as it closes, and its single button closes it.
 */
using ZenneRo.Dialogs;
using ZenneRo.Properties;


namespace ZenneRo
{
	using System.Windows;

	/// <summary>
	/// Dialog to show when main window is started without network connection
	/// </summary>
	class NoNetworkDialog : HandledExceptionDialog
	{

		public NoNetworkDialog(ExceptionDataContext dc)
			: base(DialogType.Error, dc, Application.Current.MainWindow)
		{
			CloseButton.Content = Properties.Resources.NoNetworkDialogClose;
			CloseButton.Width = 120;

			// The owner comes from the base constructor; disabling it blocks input there until
			// NoNetworkDialogClosing re-enables it.
			if (Owner != null)
				Owner.IsEnabled = false;
			ResizeMode = ResizeMode.NoResize;

			CloseButton.Click += CloseButtonClick;
			Closing += NoNetworkDialogClosing;
		}

		private void NoNetworkDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (Owner != null)
				Owner.IsEnabled = true;
		}

		private void CloseButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}

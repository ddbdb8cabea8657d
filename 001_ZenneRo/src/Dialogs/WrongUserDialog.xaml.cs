/*
 * Dialog offering delete, merge or logout, with every button routed through one window-level Click
 * handler that switches on the button's Name. Delete and Merge clear _logoutAtClose before
 * closing, so the Closing handler sets DialogResult true before the view-model action runs.
 * Logout, any other button, or closing from the title bar gives DialogResult false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ZenneRo.ViewModels;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Interaction logic for WrongUserDialog.xaml
    /// </summary>
    public partial class WrongUserDialog : Window
    {
        private RoutedEventHandler _clickHandler;
        public WrongUserDialog()
        {
            InitializeComponent();
            _clickHandler = ButtonClicked;
            // Registering on the window catches Click events bubbling up from every button inside
            // it, so a button without its own case falls to the default branch.
            AddHandler(Button.ClickEvent, _clickHandler);
            this.Closing += WrongUserDialogClosing;
            this.ContentRendered += WrongUserDialogContentRendered;
        }

        private void WrongUserDialogContentRendered(object sender, System.EventArgs e)
        {
            this.Activate();
            Bravaza.Model.BravazaAppContextFactory.AppContext.Analytics.NotifyAppView("WrongUserDialog");
        }

        private void WrongUserDialogClosing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as WrongUserDialogVM;
            if( viewModel == null ) return;

            this.DialogResult = !_logoutAtClose;
        }

        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as WrongUserDialogVM;
            if (viewModel == null) return;

            var button = e.OriginalSource as Button;
            if (button == null) return;

            switch (button.Name)
            {
                case "btnDelete":
                    _logoutAtClose = false;
                    // Close runs the Closing handler synchronously, so DialogResult is already
                    // true when DeleteEncrypted starts.
                    this.Close();
                    viewModel.DeleteEncrypted();
                    break;

                case "btnMerge":
                    _logoutAtClose = false;
                    this.Close();
                    viewModel.Merge();
                    break;

                case "btnLogout":
                    this.Close();
                    break;

                default:
                    this.Close();
                    break;
            }

        }

        private bool _logoutAtClose = true;
    }
}

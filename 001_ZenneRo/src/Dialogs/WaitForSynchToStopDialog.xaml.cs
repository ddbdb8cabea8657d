/*
 * Waiting window whose only action is Cancel. It reports its view to analytics once rendered, and
 * it raises Cancelled just before closing when Cancel is pressed. Closing the window any other way
 * does not raise the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Interaction logic for WaitForSynchToStopDialog.xaml
    /// </summary>
    public partial class WaitForSynchToStopDialog : Window
    {
        public WaitForSynchToStopDialog()
        {
            InitializeComponent();
            ContentRendered += (sender, args) =>
            {
                Bravaza.Model.BravazaAppContextFactory.AppContext.Analytics.NotifyAppView("WaitForSynchToStopDialog");
            };
        }

        public event EventHandler Cancelled;

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            OnCancelled();
            Close();
        }

        private void OnCancelled()
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var handler = Cancelled;
            if (handler != null) handler(this, new EventArgs());
        }
    }
}

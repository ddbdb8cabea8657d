/*
 * Shows the first-time step and gives its embedded update panel a new-version message. On a click,
 * the update button is disabled, the panel gets this step's FirstTimeVM as its DataContext, and
 * the view model's UpdateClient is called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for FirstTimeStepUC.xaml
    /// </summary>
    public partial class FirstTimeStepUC : UserControl
    {
        public FirstTimeStepUC()
        {
            InitializeComponent();
            Loaded += (sender, args) => Mouse.OverrideCursor = null;
            UpdateSoftwareUc.TxtUpdateInfo.Text = Properties.Resources.FirstTimePageNewVersionText;
            UpdateSoftwareUc.BtnUpdateAndExit.Click += BtnUpdateClick;
        }

        private FirstTimeVM FirstTimeDataContext
        {
            // This is null when the DataContext is not a FirstTimeVM, and the click handler needs
            // it to be set.
            get { return DataContext as FirstTimeVM; }
        }

        void BtnUpdateClick(object sender, RoutedEventArgs e)
        {
            // Disabling the button first stops a second click from starting another update.
            // Nothing here enables it again.
            UpdateSoftwareUc.BtnUpdateAndExit.IsEnabled = false;
            UpdateSoftwareUc.DataContext = FirstTimeDataContext;
            FirstTimeDataContext.UpdateClient();
        }
    }
}

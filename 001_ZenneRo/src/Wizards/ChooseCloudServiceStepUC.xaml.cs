/*
 * Keeps the two cloud choices exclusive: checking the Dropbox or generic button unchecks the
 * other. Once the step has loaded it also clears any application-wide cursor override.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for ChooseCloudServiceStepUC.xaml
    /// </summary>
    public partial class ChooseCloudServiceStepUC : UserControl
    {
        /// <summary>
        /// Nothing reads it.
        /// </summary>
        private Task<bool> appInitTask;

        public ChooseCloudServiceStepUC()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                // Clearing the override gives back the normal cursor once this step is on screen.
                Mouse.OverrideCursor = null;
            };
        }

        private void DropboxButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // Only Checked is handled, so unchecking the other button does not call back into
            // these handlers.
            GenericButton.IsChecked = false;
        }

        private void GenericButton_OnChecked(object sender, RoutedEventArgs e)
        {
            DropboxButton.IsChecked = false;
        }

      
    }
}

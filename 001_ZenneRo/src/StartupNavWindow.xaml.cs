using System.Windows;
using ZenneRo.ViewModels;

namespace ZenneRo
{
    /// <summary>
    /// Interaction logic for StartupNavWindow.xaml: the start-up wizard. It shows one page view
    /// model at a time through the page's view, and closes with true when a page has no next page.
    /// </summary>
    public partial class StartupNavWindow : Window, IWizardNextPageNavigator
    {
        private InitWizardBaseVM _page;

        public StartupNavWindow(InitWizardBaseVM firstPage)
        {
            InitializeComponent();
            ShowPage(firstPage);
        }

        /// <summary>
        /// Called by a page that has finished work of its own, such as signing in.
        /// </summary>
        public void MoveNextPageCallback(InitWizardBaseVM page)
        {
            MoveTo(page);
        }

        private void NextClick(object sender, RoutedEventArgs e)
        {
            _page.Validate();
            MoveTo(_page.GetNextViewModel());
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            var previous = _page.GetPreviousViewModel();
            if (previous != null)
            {
                ShowPage(previous);
            }
        }

        /// <summary>
        /// Null finishes the wizard; the page shown now stays; any other page is shown.
        /// </summary>
        private void MoveTo(InitWizardBaseVM page)
        {
            if (page == null)
            {
                DialogResult = true;
            }
            else if (!ReferenceEquals(page, _page))
            {
                ShowPage(page);
            }
        }

        /// <summary>
        /// Every page shown gets this window as its navigator, also pages made inside other pages.
        /// </summary>
        private void ShowPage(InitWizardBaseVM page)
        {
            page.NextNavigator = this;
            _page = page;
            DataContext = page;
        }
    }
}

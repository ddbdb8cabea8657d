using System.Windows;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Asks for the key that the owner of a store got from "Share with anyone".
    /// </summary>
    public partial class JoinStoreDialog : Window
    {
        public JoinStoreDialog()
        {
            InitializeComponent();
            Loaded += (sender, args) => _keyBox.Focus();
        }

        /// <summary>
        /// The key as typed; set when the dialog closes with OK.
        /// </summary>
        public string ReceivedKey { get; private set; }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            ReceivedKey = _keyBox.Text;
            DialogResult = true;
        }
    }
}

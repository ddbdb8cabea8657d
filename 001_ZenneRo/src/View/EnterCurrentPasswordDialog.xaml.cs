using System.Security;
using System.Windows;

namespace ZenneRo.View
{
    /// <summary>
    /// Asks for the current password before it is changed.
    /// </summary>
    public partial class EnterCurrentPasswordDialog : Window
    {
        public EnterCurrentPasswordDialog()
        {
            InitializeComponent();
            Loaded += (sender, args) => _passwordBox.Focus();
        }

        /// <summary>
        /// A copy of the typed password, taken on OK, so it can be read on any thread after the
        /// dialog has closed.
        /// </summary>
        public SecureString CurrentPassword { get; private set; }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            CurrentPassword = _passwordBox.SecurePassword;
            DialogResult = true;
        }
    }
}

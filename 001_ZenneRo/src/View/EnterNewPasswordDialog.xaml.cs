using System.Security;
using System.Windows;
using Bravaza.Services;

namespace ZenneRo.View
{
    /// <summary>
    /// Asks for the new password twice. OK closes the dialog only when both are the same and at
    /// least ValidationConstants.PasswordLength characters long.
    /// </summary>
    public partial class EnterNewPasswordDialog : Window
    {
        public EnterNewPasswordDialog()
        {
            InitializeComponent();
            Loaded += (sender, args) => _passwordBox.Focus();
        }

        /// <summary>
        /// A copy of the typed password, taken on OK, so it can be read on any thread after the
        /// dialog has closed.
        /// </summary>
        public SecureString NewPassword { get; private set; }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (_passwordBox.SecurePassword.Length < ValidationConstants.PasswordLength)
            {
                MessageBox.Show(this, Properties.Resources.WizardSignupPasswordTooShort);
                _passwordBox.Focus();
                return;
            }
            if (_passwordBox.Password != _repeatBox.Password)
            {
                MessageBox.Show(this, Properties.Resources.ChangePasswordNotMatch);
                _repeatBox.Focus();
                return;
            }

            NewPassword = _passwordBox.SecurePassword;
            DialogResult = true;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for LoginStepUC.xaml: the sign-in page. The control names are those
    /// FailedLoginAttempt.FocusElementName gives.
    /// </summary>
    public partial class LoginStepUC : UserControl
    {
        public LoginStepUC()
        {
            InitializeComponent();
        }

        private LoginVM Login
        {
            get { return (LoginVM)DataContext; }
        }

        /// <summary>
        /// A PasswordBox does not bind, so its value is pushed into the page.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            Login.SetPassword(TbPassword.SecurePassword);
        }

        /// <summary>
        /// Goes to the first page of the password reset.
        /// </summary>
        private void ForgotPasswordClick(object sender, RoutedEventArgs e)
        {
            Login.NextNavigator.MoveNextPageCallback(new ChangePasswordEmailPageVM());
        }
    }
}

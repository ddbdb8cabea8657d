using System.Windows;
using System.Windows.Controls;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for UserInfoStepUC.xaml: the sign-up page.
    /// </summary>
    public partial class UserInfoStepUC : UserControl
    {
        public UserInfoStepUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox does not bind, so both values are pushed into the page.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var user = (UserInfoVM)DataContext;
            user.Password = TbPassword.SecurePassword;
            user.RepeatPassword = TbRepeatPassword.SecurePassword;
        }
    }
}

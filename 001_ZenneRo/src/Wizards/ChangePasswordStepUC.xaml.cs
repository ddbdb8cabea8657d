using System.Windows;
using System.Windows.Controls;
using ZenneRo.ViewModels;

namespace ZenneRo.Wizards
{
    /// <summary>
    /// Interaction logic for ChangePasswordStepUC.xaml: the second page of the password reset.
    /// </summary>
    public partial class ChangePasswordStepUC : UserControl
    {
        public ChangePasswordStepUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox does not bind, so both values and whether they match are pushed into the
        /// page.
        /// </summary>
        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var page = (ChangePasswordMainPageVM)DataContext;
            page.PasswordChanged(TbPassword.SecurePassword, TbRepeatPassword.SecurePassword);
            page.PasswordMatches(TbPassword.Password == TbRepeatPassword.Password);
        }
    }
}

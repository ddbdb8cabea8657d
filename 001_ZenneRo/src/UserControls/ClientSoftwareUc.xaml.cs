using System.Windows.Controls;

namespace ZenneRo.UserControls
{
    /// <summary>
    /// Interaction logic for ClientSoftwareUc.xaml: the new-version notice and the update button
    /// of the first wizard page, bound to its FirstTimeVM.
    /// </summary>
    public partial class ClientSoftwareUc : UserControl
    {
        public ClientSoftwareUc()
        {
            InitializeComponent();
        }
    }
}

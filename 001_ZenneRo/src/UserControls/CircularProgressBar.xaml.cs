using System.Windows.Controls;

namespace ZenneRo.UserControls
{
    /// <summary>
    /// A turning dashed ring that shows work in progress; its owner shows and hides it.
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        public CircularProgressBar()
        {
            InitializeComponent();
        }
    }
}

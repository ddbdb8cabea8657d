using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Shows the title, heading and message of an ExceptionDataContext, with the system icon of
    /// the dialog type. CloseButton does nothing by itself; the owner of the dialog decides what
    /// it does.
    /// </summary>
    public partial class HandledExceptionDialog : Window
    {
        public HandledExceptionDialog(DialogType type, ExceptionDataContext dc, Window owner)
        {
            InitializeComponent();
            DataContext = dc;
            Owner = owner;

            System.Drawing.Icon icon = type == DialogType.Error ? System.Drawing.SystemIcons.Error
                                       : type == DialogType.Warning ? System.Drawing.SystemIcons.Warning
                                       : type == DialogType.Information ? System.Drawing.SystemIcons.Information
                                       : null;
            if (icon != null)
            {
                TypeImage.Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}

/*
 * Declares a callback that takes a WinForms DialogResult, and a four-level dialog type.
 */
namespace ZenneRo.Dialogs
{
    internal delegate void DialogResponseHandler(System.Windows.Forms.DialogResult result);

    public enum DialogType
    {
        Undefined = 0,
        Information = 1,
        Warning = 2,
        Error = 3
    }
}

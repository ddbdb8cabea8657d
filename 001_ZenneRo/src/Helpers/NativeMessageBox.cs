/*
 * Shows a shell message box with a "don't show again" check tied to a registry value, and returns
 * OK whatever the user picks.
 */
namespace ZenneRo.Helpers
{
    public class NativeMessageBox
    {
        public static System.Windows.Forms.DialogResult ShowMessageBoxCheck(System.Windows.Forms.IWin32Window ownerWindow,
            string messageText, string title, string registryValue)
        {
            NativeMethods.SHMessageBoxCheck(ownerWindow.Handle, messageText, title, MessageBoxCheckFlags.IconInformation, 0, registryValue);
            return System.Windows.Forms.DialogResult.OK;
        }
    }    
}

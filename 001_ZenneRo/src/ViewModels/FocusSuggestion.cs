/*
 * Declares a proxy configuration change handler and an enum naming which text box, if any, should
 * get focus.
 */
using ZenneRo.Helpers;

namespace ZenneRo.ViewModels
{
    public delegate void ProxyConfigurationEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs);

    internal enum FocusSuggestion
    {
        None,
        UsernameTextBox,
        PasswordTextBox
    }

}

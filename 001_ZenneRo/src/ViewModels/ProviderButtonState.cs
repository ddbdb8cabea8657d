/*
 * Declares an inline-message change handler and a provider button state enum with explicit values
 * 0 to 2.
 */
namespace ZenneRo.ViewModels
{
    internal delegate void InlineMessageChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs args);

    public enum ProviderButtonState
    {
        DropboxDetecting = 0,
        DropboxNotInstalled = 1,
        Dropbox = 2
    }
}

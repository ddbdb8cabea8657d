/*
 * Declares the handler signature that carries LoadingStatusChangedEventArgs for loading-status
 * changes.
 */
namespace ZenneRo.Browser
{
    public delegate void BrowserLoadingChangedEventHandler(object sender, LoadingStatusChangedEventArgs args);
}

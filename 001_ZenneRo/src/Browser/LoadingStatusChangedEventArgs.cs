namespace ZenneRo.Browser
{
    using System;

    /// <summary>
    /// The new loading state of the share page, carried by BrowserLoadingChanged.
    /// </summary>
    public class LoadingStatusChangedEventArgs : EventArgs
    {
        public LoadingStatusChangedEventArgs(bool isLoading)
        {
            this.IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }
}

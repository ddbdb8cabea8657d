// Stands in for CefSharp 1.x (the embedded Chromium browser): the Windows Forms browser view. It
// renders and fetches nothing: a load records the address, asks the request handler as a
// navigation would, goes through loading and completes.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class WebView : Control, IWebBrowser, INotifyPropertyChanged
    {
        private readonly string _startAddress;
        private bool _isBrowserInitialized;
        private bool _isLoading;

        public WebView(string address, BrowserSettings settings)
        {
            _startAddress = address;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<LoadCompletedEventArgs> LoadCompleted;

        public IRequestHandler RequestHandler { get; set; }

        public ILoadHandler LoadHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// The address of the page shown or being loaded.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// True once the view has its window, from then on it can load.
        /// </summary>
        public bool IsBrowserInitialized
        {
            get
            {
                return _isBrowserInitialized;
            }

            private set
            {
                _isBrowserInitialized = value;
                OnPropertyChanged("IsBrowserInitialized");
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            private set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Navigates to the address unless the request handler cancels it.
        /// </summary>
        public void Load(string url)
        {
            var handler = RequestHandler;
            if (handler != null && handler.OnBeforeBrowse(this, new Request(url, "GET"), NavigationType.Other, false))
            {
                return;
            }

            Address = url;
            IsLoading = true;
            IsLoading = false;
            var loadCompleted = LoadCompleted;
            if (loadCompleted != null)
            {
                loadCompleted(this, new LoadCompletedEventArgs(url));
            }
        }

        /// <summary>
        /// Shows the given page text in place of a fetched page.
        /// </summary>
        public void LoadHtml(string html)
        {
            Load("about:blank");
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            if (_startAddress != null)
            {
                Load(_startAddress);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && LifeSpanHandler != null)
            {
                LifeSpanHandler.OnBeforeClose(this);
            }

            base.Dispose(disposing);
        }

        private void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The request of a navigation.
        /// </summary>
        private class Request : IRequest
        {
            public Request(string url, string method)
            {
                Url = url;
                Method = method;
            }

            public string Url { get; private set; }

            public string Method { get; private set; }

            public string Body { get; set; }
        }
    }
}

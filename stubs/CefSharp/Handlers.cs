// Stands in for CefSharp 1.x (the embedded Chromium browser): the browser, request and handler
// interfaces through which a program watches and steers what a browser view loads.
using System;
using System.Net;

namespace CefSharp
{
    public interface IWebBrowser
    {
        bool IsLoading { get; }

        void Load(string url);
    }

    /// <summary>
    /// A request the browser is about to make. The body of a POST may be rewritten before it is
    /// sent.
    /// </summary>
    public interface IRequest
    {
        string Url { get; }

        string Method { get; }

        string Body { get; set; }
    }

    public interface IRequestResponse
    {
        IRequest Request { get; }
    }

    public enum NavigationType
    {
        Other
    }

    public interface IDownloadHandler
    {
    }

    /// <summary>
    /// Asked before each navigation and resource load; true cancels it.
    /// </summary>
    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType naigationvType, bool isRedirect);

        bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse);

        void OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, WebHeaderCollection headers);

        bool GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler);

        bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password);
    }

    public interface ILoadHandler
    {
        bool OnLoadError(IWebBrowser browser, string url, int errorCode, ref string errorText);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height);

        void OnBeforeClose(IWebBrowser browser);
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public LoadCompletedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}

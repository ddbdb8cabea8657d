using System;
using System.Collections.Specialized;
using System.IO;

namespace Bravaza.Services.Web
{
    /// <summary>
    /// The parts of an HTTP web request that the program uses, so that a request can be replaced.
    /// </summary>
    public interface IHttpWebRequestAbstraction
    {
        NameValueCollection Headers { get; }

        int Timeout { get; set; }

        string Method { get; set; }

        string UserAgent { get; set; }

        IHttpWebResponseAbstraction GetResponse();

        IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state);

        Stream EndGetRequestStream(IAsyncResult result);

        IAsyncResult BeginGetResponse(AsyncCallback callback, object state);

        IHttpWebResponseAbstraction EndGetResponse(IAsyncResult result);
    }
}

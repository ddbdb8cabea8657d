/*
 * Adapts an HttpWebRequest to IHttpWebRequestAbstraction so callers can work against the
 * interface. Each property and method passes straight to the wrapped request. Response calls
 * return their result inside an HttpWebResponseWrapper.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace Bravaza.Services.Web
{
    public class HttpWebRequestWrapper : IHttpWebRequestAbstraction
    {
        public HttpWebRequestWrapper(HttpWebRequest delegateRequest)
        {
            // A null request is rejected here, so no member below needs its own check.
            if (delegateRequest == null)
            {
                throw new ArgumentNullException("delegateRequest");
            }
            _request = delegateRequest;
        }

        public NameValueCollection Headers
        {
            get { return _request.Headers; }
        }

        public int Timeout
        {
            get { return _request.Timeout; }
            set { _request.Timeout = value;}
        }

        public string Method
        {
            get { return _request.Method; }
            set { _request.Method = value; }
        }

        public string UserAgent
        {
            get { return _request.UserAgent; }
            set { _request.UserAgent = value; }
        }

        public IHttpWebResponseAbstraction GetResponse()
        {
            // The direct cast throws InvalidCastException if the response is not an
            // HttpWebResponse; a WebException raised by GetResponse passes through unwrapped.
            return new HttpWebResponseWrapper((HttpWebResponse)_request.GetResponse());
        }

        public IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            // Each End call must get the IAsyncResult returned by the matching Begin call on this
            // same request.
            return _request.BeginGetRequestStream(callback, state);
        }

        public Stream EndGetRequestStream(IAsyncResult result)
        {
            return _request.EndGetRequestStream(result);
        }

        public IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            return _request.BeginGetResponse(callback, state);
        }

        public IHttpWebResponseAbstraction EndGetResponse(IAsyncResult result)
        {
            // Unlike GetResponse, this uses as, so a response of another type yields a wrapper
            // around null rather than an exception here.
            return new HttpWebResponseWrapper(_request.EndGetResponse(result) as HttpWebResponse);
        }

        private readonly HttpWebRequest _request;
    }
}

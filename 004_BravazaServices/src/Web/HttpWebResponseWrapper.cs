/*
 * Exposes the status, headers, content details and body stream of an HttpWebResponse through
 * IHttpWebResponseAbstraction, read-only.
 */
using System.IO;
using System.Net;

namespace Bravaza.Services.Web
{
    public class HttpWebResponseWrapper : IHttpWebResponseAbstraction
    {
        /// <summary>
        /// The response is stored as given, and each member reads it on every call rather than
        /// copying values.
        /// </summary>
        public HttpWebResponseWrapper(HttpWebResponse response)
        {
            _response = response;
        }

        public string ContentType
        {
            get { return _response.ContentType; }
        }

        public long ContentLength {
            get { return _response.ContentLength; }
        }

        public HttpStatusCode StatusCode
        {
            get { return _response.StatusCode; }
        }

        public string StatusDescription
        {
            get { return _response.StatusDescription; }
        }

        public string GetResponseHeader(string headerName)
        {
            return _response.GetResponseHeader(headerName);
        }

        public Stream GetResponseStream()
        {
            // The stream comes from the wrapped response, and the wrapper never closes it or the
            // response.
            return _response.GetResponseStream();
        }


        private readonly HttpWebResponse _response;
    }
}

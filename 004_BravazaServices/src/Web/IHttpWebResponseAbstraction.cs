using System.IO;
using System.Net;

namespace Bravaza.Services.Web
{
    /// <summary>
    /// The parts of an HTTP web response that the program uses, so that a response can be
    /// replaced.
    /// </summary>
    public interface IHttpWebResponseAbstraction
    {
        string ContentType { get; }

        long ContentLength { get; }

        HttpStatusCode StatusCode { get; }

        string StatusDescription { get; }

        string GetResponseHeader(string headerName);

        Stream GetResponseStream();
    }
}

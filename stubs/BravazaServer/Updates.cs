// Stands in for the Bravaza update check: /version answers with the newest client version the
// server was given and the address of its installer, and /download/<name> serves that installer.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace BravazaServer
{
    public partial class BravazaServer
    {
        /// <summary>
        /// The newest client version; /version answers 404 while it is null.
        /// </summary>
        public Version NewestVersion { get; set; }

        /// <summary>
        /// The installer of NewestVersion, served under /download/.
        /// </summary>
        public FileInfo Installer { get; set; }

        private bool HandleUpdate(string path, HttpListenerResponse response)
        {
            if (path == "/version")
            {
                if (NewestVersion == null)
                {
                    response.StatusCode = 404;
                    return true;
                }
                var answer = new XElement("version",
                    new XElement("newversion", NewestVersion),
                    new XElement("downloadurl", BaseAddress + "download/" + Uri.EscapeDataString(Installer.Name)),
                    new XElement("upgraderequired", false));
                Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString()));
                return true;
            }
            if (path.StartsWith("/download/"))
            {
                if (Installer == null || Uri.UnescapeDataString(path.Substring("/download/".Length)) != Installer.Name)
                {
                    response.StatusCode = 404;
                    return true;
                }
                Send(response, "application/octet-stream", File.ReadAllBytes(Installer.FullName));
                return true;
            }
            return false;
        }

        private static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}

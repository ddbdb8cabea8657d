using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Bravaza.Tests.Services
{
    /// <summary>
    /// An HTTP listener on a free loopback port that answers every request with 200 and keeps
    /// each request as "path?body".
    /// </summary>
    internal sealed class LoopbackHttp : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LoopbackHttp()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Uri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(Uri.ToString());
            _listener.Start();
            Task.Run(() => Serve());
        }

        public Uri Uri { get; }

        public BlockingCollection<string> Requests { get; } = new BlockingCollection<string>();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = _listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        Requests.Add(context.Request.Url.AbsolutePath + "?" + reader.ReadToEnd());
                    }
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}

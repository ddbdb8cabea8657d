using System;

namespace Bravaza.Tests.Providers
{
    /// <summary>
    /// One stand-in server for the test run, on a free loopback port (the one the run's
    /// configuration names, if any).
    /// </summary>
    internal static class StandIn
    {
        private static BravazaServer.BravazaServer _server;

        public static BravazaServer.BravazaServer Server
        {
            get
            {
                if (_server == null)
                {
                    _server = new BravazaServer.BravazaServer((int?)AppDomain.CurrentDomain.GetData("port") ?? 0);
                    _server.Start();
                }
                return _server;
            }
        }
    }
}

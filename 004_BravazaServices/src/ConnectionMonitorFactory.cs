using System;
using System.Configuration;

namespace Bravaza.Services
{
    /// <summary>
    /// Holds the program's one connection monitor, made at first use for the address in the
    /// "bravazaserviceuri" application setting.
    /// </summary>
    public static class ConnectionMonitorFactory
    {
        private static readonly Lazy<IConnectionMonitor> Monitor =
            new Lazy<IConnectionMonitor>(() => new ConnectionMonitor(new Uri(ConfigurationManager.AppSettings["bravazaserviceuri"])));

        public static IConnectionMonitor ConnectionMonitor
        {
            get { return Monitor.Value; }
        }
    }
}

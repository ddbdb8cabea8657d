/*
 * Tracks how far the program can reach by probing one address: the constructor probes once
 * synchronously, then a timer repeats the probe on pool threads. Only a change of level is logged,
 * stored and raised as OnlineStatusChanged.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using log4net;

namespace Bravaza.Services
{
    /// <summary>
    /// Asks the Bravaza service address at start and then every half minute. Any HTTP answer,
    /// error codes included, counts as Online; without one the level is LocalServerConnected
    /// while a network is up, else Offline.
    /// </summary>
    public class ConnectionMonitor : IConnectionMonitor
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectionMonitor));
        private static readonly TimeSpan ProbeInterval = TimeSpan.FromSeconds(30);
        private const int ProbeTimeout = 5000;

        private readonly Uri _serviceUri;
        private readonly Timer _timer;
        private OnlineLevel _onlineStatus;

        public ConnectionMonitor(Uri serviceUri)
        {
            _serviceUri = serviceUri;
            // Runs before the timer exists and before anyone can subscribe, so the first level is
            // never raised as an event.
            Probe(null);
            _timer = new Timer(Probe, null, ProbeInterval, ProbeInterval);
        }

        public event EventHandler OnlineStatusChanged;

        public OnlineLevel OnlineStatus
        {
            get { return _onlineStatus; }
        }

        public bool ServiceAvailable
        {
            // Probe never sets BravazaServiceAccessible, so this is true only when the level is
            // Online, which means the last probe got an HTTP answer.
            get { return _onlineStatus >= OnlineLevel.BravazaServiceAccessible; }
        }

        internal void Probe(object state)
        {
            OnlineLevel level = ServiceAnswers() ? OnlineLevel.Online
                                : NetworkInterface.GetIsNetworkAvailable() ? OnlineLevel.LocalServerConnected : OnlineLevel.Offline;
            if (level == _onlineStatus)
            {
                return;
            }

            Log.InfoFormat("Connection level changed from {0} to {1}", _onlineStatus, level);
            _onlineStatus = level;
            // Copying the delegate first means a concurrent unsubscribe cannot leave a null to
            // invoke.
            var handler = OnlineStatusChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private bool ServiceAnswers()
        {
            var request = WebRequest.Create(_serviceUri);
            request.Timeout = ProbeTimeout;
            try
            {
                request.GetResponse().Close();
                return true;
            }
            catch (WebException e)
            {
                // No response means no HTTP answer arrived, for example on a timeout. A response
                // such as a 404 still shows that the server is reachable.
                if (e.Response == null)
                {
                    return false;
                }
                e.Response.Close();
                return true;
            }
        }
    }
}

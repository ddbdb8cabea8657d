/*
 * Checks that a ConnectionMonitor aimed at a running local BravazaServer reports Online and the
 * service available, then that one Probe after the server is disposed lowers the level and raises
 * OnlineStatusChanged once.
 */
using System;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class ConnectionMonitorTests
    {
        [Fact]
        public void ServiceUpIsOnlineAndServiceDownIsLowerAndRaisesTheEvent()
        {
            var service = new BravazaServer.BravazaServer();
            service.Start();
            var monitor = new ConnectionMonitor(new Uri(service.BaseAddress));
            Assert.Equal(OnlineLevel.Online, monitor.OnlineStatus);
            Assert.True(monitor.ServiceAvailable);

            int changes = 0;
            monitor.OnlineStatusChanged += (sender, e) => changes++;
            service.Dispose();
            monitor.Probe(null);

            Assert.True(monitor.OnlineStatus < OnlineLevel.BravazaServiceAccessible);
            Assert.False(monitor.ServiceAvailable);
            Assert.Equal(1, changes);
            // A second probe finds the same level as the first, so the count stays at 1 and the
            // event marks a change of level rather than each probe.
            monitor.Probe(null);
            Assert.Equal(1, changes);
        }
    }
}

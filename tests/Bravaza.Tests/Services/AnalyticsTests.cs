/*
 * Runs GoogleAnalyticsClient against a BravazaServer in the same process, sending every request to
 * the server's collect path. The hits the server records are read back as parameter collections
 * through WaitForHits. The tests cover three cases: a hit sent by the client's timer, three kinds
 * of hits sent by one flush, and events queued on one thread while another keeps flushing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading;
using Bravaza.Model;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Posts to a stand-in server's collect path instead of the configured collect address.
        /// </summary>
        private class StandInAnalyticsClient : GoogleAnalyticsClient
        {
            private readonly Uri _collect;

            /// <summary>
            /// The tid "UA-1234-1", an "ZenneRo" and av "1.2" that the tests expect come from these
            /// arguments.
            /// </summary>
            public StandInAnalyticsClient(BravazaServer.BravazaServer server, TimeSpan reportingInterval)
                : base(new TrackingIdentity("UA-1234-1"), "ZenneRo", null, new Version(1, 2), new ConnectionMonitor(new Uri(server.BaseAddress)), reportingInterval)
            {
                // Built once; CreateRequest ignores the URI it is given.
                _collect = new Uri(server.BaseAddress + "collect");
            }

            protected override HttpWebRequest CreateRequest(Uri uri)
            {
                // Whatever URI the client built, the request goes to the server's collect path.
                return base.CreateRequest(_collect);
            }
        }

        private static List<NameValueCollection> WaitForHits(BravazaServer.BravazaServer server, int count)
        {
            // Polls up to 100 times, 50 ms apart, so for about 5 seconds.
            for (int i = 0; i < 100; i++)
            {
                lock (server.Hits)
                {
                    if (server.Hits.Count >= count)
                    {
                        // Returns a copy taken under the lock, so later hits do not change what
                        // the test checks.
                        return server.Hits.ToList();
                    }
                }
                Thread.Sleep(50);
            }
            lock (server.Hits)
            {
                // On timeout it returns whatever arrived, so the test's count assertion shows how
                // short it fell.
                return server.Hits.ToList();
            }
        }

        [Fact]
        public void QueuedEventsArePostedToTheCollectPathByTheTimer()
        {
            using (var server = new BravazaServer.BravazaServer())
            {
                server.Start();
                // A 200 ms interval lets the timer send the event without any flush.
                IAnalyticsClient client = new StandInAnalyticsClient(server, TimeSpan.FromMilliseconds(200));
                client.NotifyEvent(ApplicationCategories.Sharing, "share", 3);

                var hit = Assert.Single(WaitForHits(server, 1));
                Assert.Equal("UA-1234-1", hit["tid"]);
                Assert.False(string.IsNullOrEmpty(hit["cid"]));
                // The category arrives lower-cased as "sharing", and the value 3 as the string
                // "3".
                Assert.Equal(new[] { "event", "ZenneRo", "1.2", "share", "sharing", "3" },
                    new[] { hit["t"], hit["an"], hit["av"], hit["ea"], hit["ec"], hit["ev"] });
            }
        }

        [Fact]
        public void FlushSendsEachHitWithOnlyItsOwnParameters()
        {
            using (var server = new BravazaServer.BravazaServer())
            {
                server.Start();
                // A one-hour interval means only FlushNotifications sends anything in this test.
                IAnalyticsClient client = new StandInAnalyticsClient(server, TimeSpan.FromHours(1));
                client.NotifyEvent(ApplicationCategories.User, "login");
                client.NotifyTiming(ApplicationCategories.User, "login", 120);
                client.NotifyEvent(ApplicationCategories.User, "logout", null, "menu");
                client.FlushNotifications();

                // The hits are posted one request each, so they may arrive in any order.
                var hits = WaitForHits(server, 3);
                Assert.Equal(3, hits.Count);
                var login = Assert.Single(hits, h => h["ea"] == "login");
                var timing = Assert.Single(hits, h => h["utv"] == "login");
                var logout = Assert.Single(hits, h => h["ea"] == "logout");
                // Each hit carries only its own fields: the login event has no label and no timing
                // category, the timing hit has utc and utt but no ec, and only logout has the
                // label "menu".
                Assert.Equal(new[] { null, "user", null }, new[] { login["el"], login["ec"], login["utc"] });
                Assert.Equal(new[] { "user", "120", null }, new[] { timing["utc"], timing["utt"], timing["ec"] });
                Assert.Equal(new[] { "menu", "user" }, new[] { logout["el"], logout["ec"] });
            }
        }

        [Fact]
        public void EventsNotifiedOnAnotherThreadWhileFlushesRunAreEachSentOnce()
        {
            // Each flush sends its hits in parallel, each blocking a pool thread on its answer;
            // enough pool threads keep the sends from queueing behind each other.
            ThreadPool.SetMinThreads(64, 64);
            using (var server = new BravazaServer.BravazaServer())
            {
                server.Start();
                IAnalyticsClient client = new StandInAnalyticsClient(server, TimeSpan.FromHours(1));
                // Queues 100 events 1 ms apart while the main thread flushes in a loop.
                var notifier = new Thread(() =>
                {
                    for (int i = 0; i < 100; i++)
                    {
                        client.NotifyEvent(ApplicationCategories.User, "e" + i);
                        Thread.Sleep(1);
                    }
                });
                notifier.Start();
                while (notifier.IsAlive)
                {
                    client.FlushNotifications();
                }
                // One last flush picks up anything queued after the loop's final pass.
                client.FlushNotifications();

                var sent = WaitForHits(server, 100).Select(h => h["ea"]).OrderBy(a => a);
                // Compared after sorting, so a lost event or one sent twice fails the test.
                Assert.Equal(Enumerable.Range(0, 100).Select(i => "e" + i).OrderBy(a => a), sent);
            }
        }
    }
}

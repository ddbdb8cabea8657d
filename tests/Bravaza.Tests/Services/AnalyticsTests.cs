using System;
using System.Net;
using Bravaza.Model;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Posts to the test's listener instead of the configured collect address.
        /// </summary>
        private class LoopbackAnalyticsClient : GoogleAnalyticsClient
        {
            private readonly Uri _collect;

            public LoopbackAnalyticsClient(LoopbackHttp server, TimeSpan reportingInterval)
                : base(new TrackingIdentity("UA-1234-1"), "ZenneRo", null, new Version(1, 2), new ConnectionMonitor(server.Uri), reportingInterval)
            {
                _collect = new Uri(server.Uri, "collect");
            }

            protected override HttpWebRequest CreateRequest(Uri uri)
            {
                return base.CreateRequest(_collect);
            }
        }

        [Fact]
        public void QueuedEventsArePostedToTheCollectPathByTheTimer()
        {
            using (var server = new LoopbackHttp())
            {
                IAnalyticsClient client = new LoopbackAnalyticsClient(server, TimeSpan.FromMilliseconds(200));
                server.Requests.Take();
                client.NotifyEvent(ApplicationCategories.Sharing, "share", 3);

                Assert.True(server.Requests.TryTake(out string hit, 5000));
                Assert.StartsWith("/collect?v=1&tid=UA-1234-1&cid=", hit);
                Assert.Contains("&t=event&an=ZenneRo&av=1.2&", hit);
                Assert.EndsWith("&ea=share&ec=sharing&ev=3", hit);
                Assert.DoesNotContain("cid=&", hit);
            }
        }

        [Fact]
        public void FlushSendsEachHitWithOnlyItsOwnParameters()
        {
            using (var server = new LoopbackHttp())
            {
                IAnalyticsClient client = new LoopbackAnalyticsClient(server, TimeSpan.FromHours(1));
                server.Requests.Take();
                client.NotifyEvent(ApplicationCategories.User, "login");
                client.NotifyTiming(ApplicationCategories.User, "login", 120);
                client.NotifyEvent(ApplicationCategories.User, "logout", null, "menu");
                client.FlushNotifications();

                Assert.Equal(3, server.Requests.Count);
                string hits = string.Join("\n", server.Requests);
                Assert.Contains("&ea=login&ec=user\n", hits + "\n");
                Assert.Contains("&utv=login&utc=user&utt=120", hits);
                Assert.Contains("&ea=logout&el=menu&ec=user", hits);
                Assert.DoesNotContain("ea=login&ea", hits);
            }
        }
    }
}

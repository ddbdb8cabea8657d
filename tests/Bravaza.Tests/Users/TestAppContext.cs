using System;
using System.IO;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Bravaza.Services.Configuration;

namespace Bravaza.Tests.Users
{
    /// <summary>
    /// The application context as ZenneRoInitializationService sets it up, until the program's
    /// BravazaAppContext builds: the one UserFactory and an analytics client that only queues.
    /// </summary>
    internal class TestAppContext : IBravazaAppContext
    {
        public TestAppContext(Uri serviceUri)
        {
            Analytics = new GoogleAnalyticsClient(new TrackingIdentity("UA-1234-1"), "ZenneRo", null, new Version(1, 0), new ConnectionMonitor(serviceUri), TimeSpan.FromHours(1));
        }

        public IUser CurrentUser { get; set; }
        public IBravazaConfiguration Configuration { get; set; }
        public string SessionId { get; set; }
        public long SessionHash { get; set; }
        public byte[] SessionKey { get; set; }
        public IAnalyticsClient Analytics { get; private set; }
        public ISymmetricCryptService SymmetricCryptService { get; set; }
        public IUserFactory UserFactory { get { return Bravaza.Model.UserFactory.Instance; } }
        public ILocalFileSystemProvider LocalFsProvider { get; set; }
        public DirectoryInfo BravazaPath { get; set; }
        public DirectoryInfo BravazaPathSafe { get { return BravazaPath; } }
        public string DeviceId { get; set; }

        public void Dispose()
        {
        }
    }
}

using System;
using System.IO;
using Bravaza.Model.VersionCheck;
using Bravaza.Tests.Providers;
using Xunit;

namespace Bravaza.Tests.Startup
{
    public class VersionCheckTests
    {
        [Fact]
        public void FindsANewerVersionAndDownloadsItsInstaller()
        {
            var temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            try
            {
                var server = StandIn.Server;
                var installer = new FileInfo(Path.Combine(temp.FullName, "Bravaza Setup.msi"));
                File.WriteAllText(installer.FullName, "installer");
                server.Installer = installer;
                var updateUri = new Uri(server.BaseAddress + "version");

                // The newest version equals the program assembly's own version, which is not
                // newer, so no update is reported.
                server.NewestVersion = typeof(VersionCheck).Assembly.GetName().Version;
                Assert.False(new VersionCheck(updateUri).UpdateExists);

                // The test relies on 99.1 being above the assembly's version.
                server.NewestVersion = new Version(99, 1);
                IVersionCheck check = new VersionCheck(updateUri);
                Assert.True(check.UpdateExists);
                Assert.Equal(new Version(99, 1), check.UpdateVersionInformation.NewVersion);

                var downloads = temp.CreateSubdirectory("downloads");
                int events = 0;
                check.DownloadUpdateStarted += (s, e) => events++;
                check.DownloadUpdateCompleted += (s, e) => events++;
                var downloaded = check.DownloadClient(downloads);
                Assert.Equal(Path.Combine(downloads.FullName, "Bravaza Setup.msi"), downloaded.FullName);
                Assert.Equal("installer", File.ReadAllText(downloaded.FullName));
                Assert.Equal(2, events);
            }
            finally
            {
                StandIn.Server.NewestVersion = null;
                temp.Delete(true);
            }
        }

        [Fact]
        public void AnUnreachableUpdateAddressMeansNoUpdate()
        {
            var check = new VersionCheck(new Uri(StandIn.Server.BaseAddress + "nothing"));
            Assert.False(check.UpdateExists);
            Assert.Throws<InvalidOperationException>(() => check.DownloadClient(new DirectoryInfo(Path.GetTempPath())));
        }
    }
}

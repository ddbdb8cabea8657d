using System;
using System.IO;
using System.Text;
using Bravaza.Model.CloudProvider.CloudConnect;
using Xunit;

namespace Bravaza.Tests.Startup
{
    /// <summary>
    /// Dropbox's desktop client stands in as its settings file, host.db under %APPDATA%\Dropbox
    /// (XDG_CONFIG_HOME under Mono), naming a folder the test makes.
    /// </summary>
    [Collection("AppData")]
    public class DropboxProviderTests : IDisposable
    {
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public DropboxProviderTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_temp, "appdata"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            Directory.Delete(_temp, true);
        }

        [Fact]
        public void FindsTheDropboxFolderFromItsSettingsAndKeepsTheEncryptedFolderInside()
        {
            var provider = new DropboxProvider();
            Assert.False(provider.IsProviderInstalled);
            Assert.Throws<DirectoryNotFoundException>(() => provider.Initialize());

            var dropbox = Directory.CreateDirectory(Path.Combine(_temp, "My Dropbox"));
            var settings = Directory.CreateDirectory(Path.Combine(_temp, "appdata", "Dropbox"));
            File.WriteAllLines(Path.Combine(settings.FullName, "host.db"),
                new[] { "0123456789abcdef", Convert.ToBase64String(Encoding.UTF8.GetBytes(dropbox.FullName)) });

            Assert.True(provider.IsProviderInstalled);
            provider.SetEncryptedDirectoryName("Encrypted");
            provider.Initialize();
            Assert.Equal(dropbox.FullName, provider.RootDirectory.FullName);
            Assert.Equal(Path.Combine(dropbox.FullName, "Encrypted"), provider.EncryptedDirectory.FullName);
            Assert.True(provider.EncryptedDirectory.Exists);

            var share = provider.EncryptedDirectory.CreateSubdirectory("share");
            Assert.True(provider.AssertAvailableInCloud(share));
            Assert.Throws<DirectoryNotFoundException>(() => provider.AssertAvailableInCloud(new DirectoryInfo(_temp)));
            Assert.Throws<ArgumentException>(() => provider.SetEncryptedDirectoryName("a/b"));
        }
    }
}

using System;
using System.IO;
using System.Text;
using Bravaza.Model.CloudProvider.CloudConnect;
using Bravaza.Tests.Services;
using Xunit;

namespace Bravaza.Tests.Startup
{
    /// <summary>
    /// Dropbox's desktop client stands in as its settings file, host.db under %APPDATA%\Dropbox
    /// (XDG_CONFIG_HOME under Mono), naming a folder the test makes.
    /// </summary>
    [Collection("AppData")]
    public class DropboxProviderTests : TempAppData
    {
        /// <summary>
        /// Dropbox's desktop client on this computer, its settings naming the folder.
        /// </summary>
        internal static void Install(DirectoryInfo folder)
        {
            var settings = Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "Dropbox"));
            File.WriteAllLines(Path.Combine(settings.FullName, "host.db"), new[] { "0123456789abcdef", Convert.ToBase64String(Encoding.UTF8.GetBytes(folder.FullName)) });
        }

        [Fact]
        public void FindsTheDropboxFolderFromItsSettingsAndKeepsTheEncryptedFolderInside()
        {
            var provider = new DropboxProvider();
            Assert.False(provider.IsProviderInstalled);
            Assert.Throws<DirectoryNotFoundException>(() => provider.Initialize());

            var dropbox = new DirectoryInfo(Path.Combine(_appData, "My Dropbox"));
            Install(dropbox);

            // Installed, its folder gone: the wizard stays on the choose page.
            Assert.True(provider.IsProviderInstalled);
            Assert.False(provider.IsProviderReadyToUse());
            Assert.Throws<DirectoryNotFoundException>(() => provider.Initialize());

            dropbox.Create();
            Assert.True(provider.IsProviderReadyToUse());
            provider.SetEncryptedDirectoryName("Encrypted");
            provider.Initialize();
            Assert.Equal(dropbox.FullName, provider.RootDirectory.FullName);
            Assert.Equal(Path.Combine(dropbox.FullName, "Encrypted"), provider.EncryptedDirectory.FullName);
            Assert.True(provider.EncryptedDirectory.Exists);

            var share = provider.EncryptedDirectory.CreateSubdirectory("share");
            Assert.True(provider.AssertAvailableInCloud(share));
            Assert.Throws<DirectoryNotFoundException>(() => provider.AssertAvailableInCloud(new DirectoryInfo(_appData)));
            Assert.Throws<ArgumentException>(() => provider.SetEncryptedDirectoryName("a/b"));
        }
    }
}

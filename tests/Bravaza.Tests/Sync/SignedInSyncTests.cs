using System;
using System.IO;
using Bravaza.Model;
using Bravaza.Tests.Services;
using Bravaza.Tests.Users;
using Xunit;

namespace Bravaza.Tests.Sync
{
    /// <summary>
    /// The sync of a user signed in against the stand-in server, in a run of its own as the user
    /// tests have it.
    /// </summary>
    [Collection("AppData")]
    public class SignedInSyncTests : TempAppData
    {
        [Fact]
        public void TwoDevicesOfASignedInUserShareTheItemsOfItsOwnStore()
        {
            UserTests.Run(() =>
            {
                UserTests.SignUp("sync@example.com");
                UserTests.SignIn("sync@example.com");
                var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "signedin-" + Guid.NewGuid().ToString("N")));
                try
                {
                    Func<string, DirectoryInfo> folder = name => dir.CreateSubdirectory(name);
                    BravazaAppContextFactory.AppContext.BravazaPath = folder("plainA");
                    var a = new Device(folder("plainA"), folder("encrypted"), folder("dbA"));
                    a.Start();
                    a.Write("note.txt", "signed in");
                    Device.Eventually(() => a.EncryptedPath("note.txt") != null);
                    Assert.Equal(BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.StoreGuid, a.Item("note.txt").StoreGuid);

                    var b = new Device(folder("plainB"), a.EncryptedRoot, folder("dbB"));
                    b.Start();
                    Device.Eventually(() => b.Read("note.txt") == "signed in");
                    a.Stop();
                    b.Stop();
                }
                finally
                {
                    dir.Delete(true);
                }
            });
        }
    }
}

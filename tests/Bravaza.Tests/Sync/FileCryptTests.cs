using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Services;
using Bravaza.Tests.Services;
using Bravaza.Tests.Users;
using Xunit;

namespace Bravaza.Tests.Sync
{
    /// <summary>
    /// FileCrypt's format, with the stores of a user signed in against the run's stand-in.
    /// </summary>
    [Collection("AppData")]
    public class FileCryptTests : TempAppData
    {
        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// Every file of these tests goes into the shared filecrypt folder under the run's settings
        /// folder.
        /// </summary>
        private static FileInfo File(string name)
        {
            return new FileInfo(Path.Combine(SyncTests.Dir("filecrypt").FullName, name));
        }

        [Fact]
        public void FileIsHeaderPaddingAndBodyAndDecryptsWithItsProperties()
        {
            UserTests.Run(() =>
            {
                SyncTests.SignIn();
                var store = Context.CurrentUser.OwnStore;
                var dir = SyncTests.Dir("filecrypt");
                var plain = File("report.txt");
                System.IO.File.WriteAllText(plain.FullName, "quarterly numbers");
                var guid = new BravazaGuid();
                var parent = new BravazaGuid();
                var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                var encrypted = File("enc");
                // The 3 passed here comes back below as both contentVersion and descriptorVersion.
                FileCryptFactory.Instance.CreateFileCrypt(dir).EncryptFile(store, "report.txt", 3, plain, encrypted, guid, parent, "", "report.txt", null, created, created.AddHours(1), false);

                var bytes = System.IO.File.ReadAllBytes(encrypted.FullName);
                // The 17 plain bytes are padded to two 16-byte blocks, so the body is 32 bytes
                // after the 1024-byte header.
                Assert.Equal(1024 + 32, bytes.Length);
                Assert.DoesNotContain("quarterly", Encoding.UTF8.GetString(bytes));
                Assert.DoesNotContain("report", Encoding.UTF8.GetString(bytes));

                var crypt = new FileCryptFactory().CreateFileCrypt(dir);
                var target = File("decrypted.txt");
                using (var stream = encrypted.OpenRead())
                {
                    crypt.ExtractMetadataAndDescriptor(stream);
                    // Extraction stops inside the header, so the start of the body has to be
                    // sought explicitly.
                    Assert.True(stream.Position < 1024);
                    stream.Seek(1024, SeekOrigin.Begin);
                    crypt.DecryptFile(stream, target);
                }
                Assert.Equal("quarterly numbers", System.IO.File.ReadAllText(target.FullName));
                // The size property is the plain length, 17, not the encrypted body's 32.
                Assert.Equal(new[] { store.StoreGuid.ToString(), parent.ToString(), "report.txt", guid.ToString(), "17", "3", "3" },
                             new[] { "store", "parent", "name", "guid", "size", "contentVersion", "descriptorVersion" }.Select(crypt.GetProperty));
                Assert.Equal(created, DateTime.Parse(crypt.GetProperty("created")));
                Assert.Equal(created.AddHours(1), DateTime.Parse(crypt.GetProperty("modified")));
                // A property the header does not hold reads as null rather than throwing.
                Assert.Null(crypt.GetProperty("unknown"));

                // A changed body fails its checksum.
                var storeKey = RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(store.Secrets[0]);
                // The header is kept and the body is swapped for other text under the same store
                // key, so only the content checksum in the header can reveal the change.
                System.IO.File.WriteAllBytes(encrypted.FullName, bytes.Take(1024).Concat(new RijndaelSymmetric().Encrypt(Encoding.UTF8.GetBytes("other numbers"), storeKey)).ToArray());
                using (var stream = encrypted.OpenRead())
                {
                    crypt.ExtractMetadataAndDescriptor(stream);
                    stream.Seek(1024, SeekOrigin.Begin);
                    Assert.Throws<WrongContentChecksumException>(() => crypt.DecryptFile(stream, target));
                }
            });
        }

        [Fact]
        public void FolderNeedsAKnownStoreAndTheUsersOwnKeys()
        {
            UserTests.Run(() =>
            {
                // The second user has to exist before the owner signs in, so the test can switch
                // to that user later.
                UserTests.SignUp("other@example.com");
                SyncTests.SignIn();
                var owner = Context.CurrentUser;
                var descriptor = File(".bravaza");
                var crypt = FileCryptFactory.Instance.CreateFileCrypt(SyncTests.Dir("filecrypt"));
                // A null parent and version 4 are written here and read back below.
                crypt.EncryptFolder(owner.OwnStore, "Plans", "Projects", descriptor, new BravazaGuid(), null, 4, DateTime.UtcNow, DateTime.UtcNow);
                Assert.Equal("4", Read(descriptor).GetProperty("descriptorVersion"));
                Assert.Null(Read(descriptor).GetProperty("parent"));

                // The owner's store, kept by his user, under another user's key; and a user who
                // does not know the store.
                UserTests.SignIn("other@example.com");
                var other = Context.CurrentUser;
                Context.CurrentUser = owner;
                Assert.ThrowsAny<CryptographicException>(() => Read(descriptor));
                Context.CurrentUser = other;
                // The exception carries the guid of the store the current user lacks.
                Assert.Equal(owner.OwnStore.StoreGuid, Assert.Throws<StoreNotFoundException>(() => Read(descriptor)).StoreGuid);
            });
        }

        /// <summary>
        /// The stream is open only while the header is parsed; the returned crypt keeps the
        /// properties it read.
        /// </summary>
        private static IFileCrypt Read(FileInfo file)
        {
            var crypt = FileCryptFactory.Instance.CreateFileCrypt(file.Directory);
            using (var stream = file.OpenRead())
            {
                crypt.ExtractMetadataAndDescriptor(stream);
            }
            return crypt;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Sync
{
    [Collection("Sync")]
    public class FileCryptTests : IDisposable
    {
        private readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "filecrypt-" + Guid.NewGuid().ToString("N")));
        private readonly TestUser _user = new TestUser();

        public void Dispose()
        {
            _dir.Delete(true);
        }

        private FileInfo File(string name)
        {
            return new FileInfo(Path.Combine(_dir.FullName, name));
        }

        [Fact]
        public void FileIsHeaderPaddingAndBodyAndDecryptsWithItsProperties()
        {
            var plain = File("report.txt");
            System.IO.File.WriteAllText(plain.FullName, "quarterly numbers");
            var guid = new BravazaGuid();
            var parent = new BravazaGuid();
            var created = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var encrypted = File("enc");
            FileCryptFactory.Instance.CreateFileCrypt(_dir).EncryptFile(_user.OwnStore, "report.txt", 3, plain, encrypted, guid, parent, "", "report.txt", null, created, created.AddHours(1), false);

            var bytes = System.IO.File.ReadAllBytes(encrypted.FullName);
            Assert.Equal(1024 + 32, bytes.Length);
            Assert.DoesNotContain("quarterly", Encoding.UTF8.GetString(bytes));
            Assert.DoesNotContain("report", Encoding.UTF8.GetString(bytes));

            var crypt = new FileCryptFactory().CreateFileCrypt(_dir);
            var target = File("decrypted.txt");
            using (var stream = encrypted.OpenRead())
            {
                crypt.ExtractMetadataAndDescriptor(stream);
                Assert.True(stream.Position < 1024);
                stream.Seek(1024, SeekOrigin.Begin);
                crypt.DecryptFile(stream, target);
            }
            Assert.Equal("quarterly numbers", System.IO.File.ReadAllText(target.FullName));
            Assert.Equal(new[] { _user.OwnStore.StoreGuid.ToString(), parent.ToString(), "report.txt", guid.ToString(), "17", "3", "3" },
                         new[] { "store", "parent", "name", "guid", "size", "contentVersion", "descriptorVersion" }.Select(crypt.GetProperty));
            Assert.Equal(created, DateTime.Parse(crypt.GetProperty("created")));
            Assert.Equal(created.AddHours(1), DateTime.Parse(crypt.GetProperty("modified")));
            Assert.Null(crypt.GetProperty("unknown"));

            // A changed body fails its checksum.
            System.IO.File.WriteAllBytes(encrypted.FullName, bytes.Take(1024).Concat(new RijndaelSymmetric().Encrypt(Encoding.UTF8.GetBytes("other numbers"), StoreKey())).ToArray());
            using (var stream = encrypted.OpenRead())
            {
                crypt.ExtractMetadataAndDescriptor(stream);
                stream.Seek(1024, SeekOrigin.Begin);
                Assert.Throws<WrongContentChecksumException>(() => crypt.DecryptFile(stream, target));
            }
        }

        [Fact]
        public void FolderNeedsAKnownStoreAndTheUsersOwnKeys()
        {
            var descriptor = File(".bravaza");
            var crypt = FileCryptFactory.Instance.CreateFileCrypt(_dir);
            crypt.EncryptFolder(_user.OwnStore, "Plans", "Projects", descriptor, new BravazaGuid(), null, 4, DateTime.UtcNow, DateTime.UtcNow);
            Assert.Equal("4", Read(descriptor).GetProperty("descriptorVersion"));
            Assert.Null(Read(descriptor).GetProperty("parent"));

            // The same store guid with another user's secret, and a store the user does not know.
            _user.Stores[_user.OwnStore.StoreGuid] = TestUser.NewStore(_user.OwnStore.StoreGuid, TestUser.NewKey());
            Assert.ThrowsAny<CryptographicException>(() => Read(descriptor));
            _user.Stores.Clear();
            Assert.Equal(_user.OwnStore.StoreGuid, Assert.Throws<StoreNotFoundException>(() => Read(descriptor)).StoreGuid);
        }

        private IFileCrypt Read(FileInfo file)
        {
            var crypt = FileCryptFactory.Instance.CreateFileCrypt(_dir);
            using (var stream = file.OpenRead())
            {
                crypt.ExtractMetadataAndDescriptor(stream);
            }
            return crypt;
        }

        private byte[] StoreKey()
        {
            return RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(_user.OwnStore.Secrets[0]);
        }
    }
}

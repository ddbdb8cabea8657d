using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Filesystem;
using Bravaza.Services;
using Bravaza.Tests.Services;
using Bravaza.Tests.Users;
using Xunit;

namespace Bravaza.Tests.Sync
{
    /// <summary>
    /// The sync jobs of a user signed in against the stand-in server, each a run of the program
    /// as the user tests have it, with its folders under the run's %APPDATA%.
    /// </summary>
    [Collection("AppData")]
    public class SyncTests : TempAppData
    {
        private static readonly string Plan = Path.Combine("Projects", "Plans", "plan.txt");

        /// <summary>
        /// The sync of the run's second computer, in that computer's application domain.
        /// </summary>
        private static Device _other;

        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// A folder under the run's %APPDATA%.
        /// </summary>
        internal static DirectoryInfo Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "sync", name));
        }

        /// <summary>
        /// Signs a new user in against the run's stand-in, with plainA as the work folder.
        /// </summary>
        internal static void SignIn()
        {
            UserTests.SignUp("sync@example.com");
            UserTests.SignIn("sync@example.com");
            Context.BravazaPath = Dir("plainA");
        }

        [Fact]
        public void TwoWorkFoldersOnOneEncryptedFolderKeepEachOtherInStep()
        {
            UserTests.Run(() =>
            {
                SignIn();
                var a = new Device(Dir("plainA"), Dir("encrypted"));
                a.Start();
                a.Write("note.txt", "secret note");
                a.Write("old.txt", "old words");
                Directory.CreateDirectory(a.Plain(Path.Combine("Projects", "Plans")));
                a.Write(Plan, "the plan");
                Device.Eventually(() => a.EncryptedPath(Plan) != null && File.Exists(a.EncryptedPath(Plan)) && a.EncryptedPath("note.txt") != null && a.EncryptedPath("old.txt") != null);

                // Encrypted: folders are directories with a .bravaza file, every name is made from a
                // guid, and no plain name or content is left.
                Assert.True(File.Exists(Path.Combine(a.EncryptedPath("Projects"), ".bravaza")));
                Assert.True(new FileInfo(a.EncryptedPath(Plan)).Length > 1024);
                var entries = a.EncryptedRoot.GetFileSystemInfos("*", SearchOption.AllDirectories);
                Assert.Equal(7, entries.Length);
                Assert.All(entries, e => Assert.Matches("^([0-9a-f]{10})?\\.bravaza$", e.Name));
                var text = string.Join("", entries.OfType<FileInfo>().Select(f => Encoding.UTF8.GetString(File.ReadAllBytes(f.FullName))));
                Assert.DoesNotContain("secret", text);
                Assert.DoesNotContain("plan", text);

                // Decrypted at its first scan on a second computer of the user, with its own
                // settings and an empty database; its change, rename and delete reach the first.
                UserTests.OnComputer("second", a.EncryptedRoot.FullName, () =>
                {
                    UserTests.SignIn("sync@example.com");
                    Context.BravazaPath = Dir("plain");
                    _other = new Device(Context.BravazaPath, new DirectoryInfo((string)AppDomain.CurrentDomain.GetData("shared")));
                    _other.Start();
                    Device.Eventually(() => _other.Read(Plan) == "the plan" && _other.Read("note.txt") == "secret note" && _other.Read("old.txt") == "old words");
                    _other.Write("note.txt", "a changed note");
                    File.Move(_other.Plain(Plan), _other.Plain(Path.Combine("Projects", "Plans", "plan-v2.txt")));
                    File.Delete(_other.Plain("old.txt"));
                });
                Device.Eventually(() => a.Read("note.txt") == "a changed note" && a.Read(Path.Combine("Projects", "Plans", "plan-v2.txt")) == "the plan"
                                        && !File.Exists(a.Plain(Plan)) && !File.Exists(a.Plain("old.txt")));

                // A folder renamed on the first computer is renamed, with its contents, on the second.
                Directory.Move(a.Plain("Projects"), a.Plain("Work"));
                UserTests.OnComputer("second", null, () =>
                {
                    Device.Eventually(() => _other.Read(Path.Combine("Work", "Plans", "plan-v2.txt")) == "the plan" && !Directory.Exists(_other.Plain("Projects")));
                    _other.Stop();
                });
                a.Stop();
            });
        }

        [Fact]
        public void ChangesMadeWhileStoppedAreFoundAtTheNextStart()
        {
            UserTests.Run(() =>
            {
                SignIn();
                var a = new Device(Dir("plainA"), Dir("encrypted"));
                a.Start();
                new[] { "keep.txt", "edit.txt", "gone.txt", "lost.txt" }.ToList().ForEach(name => a.Write(name, name));
                Device.Eventually(() => new[] { "keep.txt", "edit.txt", "gone.txt", "lost.txt" }.All(name => a.EncryptedPath(name) != null));
                var goneEncrypted = a.EncryptedPath("gone.txt");
                a.Stop();

                // In the work folder a file is changed, one deleted and one added; in the encrypted
                // folder one is deleted, as by another device.
                a.Write("edit.txt", "edited while stopped");
                File.Delete(a.Plain("gone.txt"));
                a.Write("new.txt", "added while stopped");
                File.Delete(a.EncryptedPath("lost.txt"));

                a.Start();
                Device.Eventually(() => a.EncryptedPath("new.txt") != null && a.Item("gone.txt") == null && !File.Exists(goneEncrypted)
                                        && !File.Exists(a.Plain("lost.txt")) && a.Item("lost.txt") == null);
                Device.Eventually(() => ((Bravaza.Model.Filesystem.IFileItem)a.Item("edit.txt")).Size == "edited while stopped".Length);
                Assert.True(File.Exists(a.EncryptedPath("keep.txt")));
                a.Stop();
            });
        }

        [Fact]
        public void ItemsWaitingForTheirStoreParentOrALockAreRetried()
        {
            UserTests.Run(() =>
            {
                SignIn();
                var a = new Device(Dir("plainA"), Dir("encrypted"));
                a.Start();

                // An encrypted file of a store the user gets a moment later.
                var secret = new byte[32];
                new RNGCryptoServiceProvider().GetBytes(secret);
                var laterStore = new Store(new BravazaGuid(), 0, false, StoreType.Personal, Context.CurrentUser.Guid, null)
                {
                    Secrets = new List<byte[]> { RSACryptoService.PrivateKeyAsymmetricService.EncryptWithPublicKey(secret) }
                };
                Encrypt(a, laterStore, "later.txt", null, a.EncryptedRoot.FullName);
                System.Threading.Thread.Sleep(500);
                Context.CurrentUser.AddStore(laterStore);

                // An encrypted file whose folder's .bravaza comes a moment later.
                var folderGuid = new BravazaGuid();
                var folder = Directory.CreateDirectory(Path.Combine(a.EncryptedRoot.FullName, folderGuid.ToString().Substring(0, 10) + ".bravaza"));
                Encrypt(a, Context.CurrentUser.OwnStore, "child.txt", folderGuid, folder.FullName);
                System.Threading.Thread.Sleep(500);
                FileCryptFactory.Instance.CreateFileCrypt(a.EncryptedRoot).EncryptFolder(Context.CurrentUser.OwnStore, "Folder", "", new FileInfo(Path.Combine(folder.FullName, ".bravaza")),
                                                                                          folderGuid, null, 1, DateTime.UtcNow, DateTime.UtcNow);

                // A plain file that another program holds.
                using (var locked = new FileStream(a.Plain("locked.txt"), FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    locked.Write(new byte[] { 65, 66 }, 0, 2);
                    locked.Flush();
                    System.Threading.Thread.Sleep(1500);
                    Assert.Null(a.Item("locked.txt"));
                }

                Device.Eventually(() => a.Read("later.txt") == "later.txt" && a.EncryptedPath("locked.txt") != null && a.Read(Path.Combine("Folder", "child.txt")) == "child.txt");
                a.Stop();
            });
        }

        /// <summary>
        /// A deleted encrypted file reaches the plain side as the item was read when the event
        /// came; an unshare may have moved the item's encrypted copy meanwhile.
        /// </summary>
        [Fact]
        public void ADeletedEncryptedFileDeletesItsPlainFileOnlyWhereTheItemNowIs()
        {
            UserTests.Run(() =>
            {
                SignIn();
                var a = new Device(Dir("plainA"), Dir("encrypted"));
                a.Start();
                a.Write("note.txt", "kept");
                Device.Eventually(() => a.EncryptedPath("note.txt") != null && File.Exists(a.EncryptedPath("note.txt")));
                a.Stop();
                var oldEncrypted = a.EncryptedPath("note.txt");
                var stale = a.Item("note.txt");
                var moved = a.Item("note.txt");
                moved.EncryptedPath = Directory.CreateDirectory(Path.Combine(a.EncryptedRoot.FullName, "0123456789.bravaza")).Name;
                DBConnection connection;
                Assert.True(a.DB.CreateConnection(out connection, true));
                a.DB.UpdateItem(connection, moved);
                a.DB.CommitTransaction(connection);
                a.DB.EndConnection(connection);
                File.Move(oldEncrypted, a.EncryptedPath("note.txt"));

                // The provider as Synchronizer.Init joins it, on the queue the encrypted side fills.
                var queue = new FSQueue();
                using (var retryPlain = new RetryQueue())
                using (var retryEncrypted = new RetryQueue())
                using (new PlainFSProvider(a.DB, queue, a.PlainRoot, a.EncryptedRoot, new FileCryptFactory(), retryPlain, retryEncrypted))
                {
                    queue.Put(Deleted(a, stale));
                    Assert.Equal("kept", a.Read("note.txt"));
                    Assert.NotNull(a.Item("note.txt"));

                    File.Delete(a.EncryptedPath("note.txt"));
                    queue.Put(Deleted(a, a.Item("note.txt")));
                    Assert.False(File.Exists(a.Plain("note.txt")));
                    Assert.Null(a.Item("note.txt"));
                }
            });
        }

        private static QueuedItem Deleted(Device device, IFilesystemObject item)
        {
            return new QueuedItem(item, new FileSystemEventArgs(WatcherChangeTypes.Deleted, Path.Combine(device.EncryptedRoot.FullName, item.EncryptedPath), item.EncryptedName), 0);
        }

        private static void Encrypt(Device device, IStore store, string name, BravazaGuid parentGuid, string directory)
        {
            var guid = new BravazaGuid();
            var plain = new FileInfo(Path.GetTempFileName());
            File.WriteAllText(plain.FullName, name);
            FileCryptFactory.Instance.CreateFileCrypt(device.EncryptedRoot).EncryptFile(store, name, 1, plain, new FileInfo(Path.Combine(directory, guid.ToString().Substring(0, 10) + ".bravaza")),
                                                                                          guid, parentGuid, null, name, null, DateTime.UtcNow, DateTime.UtcNow, false);
            plain.Delete();
        }
    }
}

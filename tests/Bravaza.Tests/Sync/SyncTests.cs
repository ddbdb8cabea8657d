using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Bravaza.Model;
using Xunit;

namespace Bravaza.Tests.Sync
{
    [Collection("Sync")]
    public class SyncTests : IDisposable
    {
        private readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N")));
        private readonly TestUser _user = new TestUser();

        public SyncTests()
        {
            BravazaAppContextFactory.AppContext.BravazaPath = Dir("plainA");
        }

        public void Dispose()
        {
            _dir.Delete(true);
        }

        private DirectoryInfo Dir(string name)
        {
            return Directory.CreateDirectory(Path.Combine(_dir.FullName, name));
        }

        [Fact]
        public void TwoWorkFoldersOnOneEncryptedFolderKeepEachOtherInStep()
        {
            var a = new Device(Dir("plainA"), Dir("encrypted"), Dir("dbA"));
            a.Start();
            a.Write("note.txt", "secret note");
            a.Write("old.txt", "old words");
            Directory.CreateDirectory(a.Plain(Path.Combine("Projects", "Plans")));
            a.Write(Path.Combine("Projects", "Plans", "plan.txt"), "the plan");
            var plan = Path.Combine("Projects", "Plans", "plan.txt");
            Device.Eventually(() => a.EncryptedPath(plan) != null && File.Exists(a.EncryptedPath(plan)) && a.EncryptedPath("note.txt") != null && a.EncryptedPath("old.txt") != null);

            // Encrypted: folders are directories with a .bravaza file, every name is made from a
            // guid, and no plain name or content is left.
            Assert.True(File.Exists(Path.Combine(a.EncryptedPath("Projects"), ".bravaza")));
            Assert.True(new FileInfo(a.EncryptedPath(plan)).Length > 1024);
            var entries = a.EncryptedRoot.GetFileSystemInfos("*", SearchOption.AllDirectories);
            Assert.Equal(7, entries.Length);
            Assert.All(entries, e => Assert.Matches("^([0-9a-f]{10})?\\.bravaza$", e.Name));
            var text = string.Join("", entries.OfType<FileInfo>().Select(f => Encoding.UTF8.GetString(File.ReadAllBytes(f.FullName))));
            Assert.DoesNotContain("secret", text);
            Assert.DoesNotContain("plan", text);

            // Decrypted on a second device with an empty database.
            var b = new Device(Dir("plainB"), a.EncryptedRoot, Dir("dbB"));
            b.Start();
            Device.Eventually(() => b.Read(plan) == "the plan" && b.Read("note.txt") == "secret note" && b.Read("old.txt") == "old words");

            // A change, a rename and a delete on the second device reach the first.
            b.Write("note.txt", "a changed note");
            File.Move(b.Plain(plan), b.Plain(Path.Combine("Projects", "Plans", "plan-v2.txt")));
            File.Delete(b.Plain("old.txt"));
            Device.Eventually(() => a.Read("note.txt") == "a changed note" && a.Read(Path.Combine("Projects", "Plans", "plan-v2.txt")) == "the plan"
                                    && !File.Exists(a.Plain(plan)) && !File.Exists(a.Plain("old.txt")));
            a.Stop();
            b.Stop();
        }
    }
}

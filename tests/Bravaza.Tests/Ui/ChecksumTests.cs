/*
 * Ties ContentChecksum to the encryption's hash and checks what a folder checksum depends on. Each
 * test works in a random temporary folder that Dispose deletes with everything in it.
 */
using System;
using System.IO;
using Bravaza.Services;
using Xunit;
using ZenneRo.Helpers;

namespace Bravaza.Tests.Ui
{
    public class ChecksumTests : IDisposable
    {
        private readonly DirectoryInfo _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

        public void Dispose()
        {
            _root.Delete(true);
        }

        /// <summary>
        /// Every call makes the same two files, one of them in a subfolder, so the folders differ
        /// only in name and place.
        /// </summary>
        private DirectoryInfo MakeFolder(string name)
        {
            DirectoryInfo folder = _root.CreateSubdirectory(name);
            File.WriteAllText(Path.Combine(folder.FullName, "a.txt"), "first");
            File.WriteAllText(Path.Combine(folder.CreateSubdirectory("sub").FullName, "b.txt"), "second");
            return folder;
        }

        [Fact]
        public void FileChecksumIsTheHexOfTheHashTheEncryptionReturns()
        {
            var file = new FileInfo(Path.Combine(_root.FullName, "plain.txt"));
            File.WriteAllText(file.FullName, "some plain content");

            var crypt = new RijndaelSymmetric();
            // The hash EncryptStream returns, written as lowercase hex without dashes, must equal
            // the file checksum.
            byte[] md5 = crypt.EncryptStream(file.OpenRead(), new MemoryStream(), crypt.CreateKey(), "guid");

            Assert.Equal(BitConverter.ToString(md5).Replace("-", "").ToLowerInvariant(), ContentChecksum.Compute(file));
        }

        [Fact]
        public void FolderChecksumFollowsContentAndNamesButNotPlaceOrHiddenFiles()
        {
            DirectoryInfo one = MakeFolder("one");
            DirectoryInfo two = MakeFolder("two");
            string lockFile = Path.Combine(two.FullName, ".lock");
            File.WriteAllText(lockFile, "lock");
            // A hidden file in only one folder must leave the two checksums equal, even though the
            // folders' names and places differ.
            File.SetAttributes(lockFile, FileAttributes.Hidden);
            Assert.Equal(ContentChecksum.Compute(one), ContentChecksum.Compute(two));

            File.WriteAllText(Path.Combine(two.FullName, "sub", "b.txt"), "changed");
            Assert.NotEqual(ContentChecksum.Compute(one), ContentChecksum.Compute(two));

            DirectoryInfo three = MakeFolder("three");
            // The same content under another file name changes the checksum, so the names inside
            // the folder count.
            File.Move(Path.Combine(three.FullName, "a.txt"), Path.Combine(three.FullName, "c.txt"));
            Assert.NotEqual(ContentChecksum.Compute(one), ContentChecksum.Compute(three));
        }
    }
}

using System;
using System.IO;
using System.Threading;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Filesystem;
using ZenneRo;
using Xunit;

namespace Bravaza.Tests.Sync
{
    /// <summary>
    /// One computer's sync: a work folder on the shared encrypted folder, kept in step by the
    /// program's Synchronizer, with the program's local database, while it runs.
    /// </summary>
    internal class Device
    {
        public Device(DirectoryInfo plainRoot, DirectoryInfo encryptedRoot)
        {
            PlainRoot = plainRoot;
            EncryptedRoot = encryptedRoot;
        }

        public DirectoryInfo PlainRoot { get; set; }
        public DirectoryInfo EncryptedRoot { get; private set; }

        public ILocalDB DB
        {
            get { return LocalDB.Instance; }
        }

        public Synchronizer Synchronizer { get; private set; }

        public void Start()
        {
            Synchronizer = new Synchronizer(null);
            Assert.True(Synchronizer.Init(PlainRoot, EncryptedRoot));
            SettleWatchers();
        }

        /// <summary>
        /// Mono's file watcher takes its first look at a folder a moment after it starts, and a
        /// file made before that look raises no event, so a test waits that moment before it
        /// changes the folders.
        /// </summary>
        public static void SettleWatchers()
        {
            Thread.Sleep(1500);
        }

        public void Stop()
        {
            Synchronizer.Dispose();
        }

        /// <summary>
        /// The item at the plain path, or null.
        /// </summary>
        public IFilesystemObject Item(string path)
        {
            DBConnection connection;
            Assert.True(DB.CreateConnection(out connection));
            try
            {
                return DB.GetItem(connection, path);
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        public string EncryptedPath(string path)
        {
            var item = Item(path);
            return item == null ? null : Path.Combine(EncryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
        }

        public void Write(string path, string text)
        {
            File.WriteAllText(Plain(path), text);
        }

        /// <summary>
        /// The text of the plain file, or null while it is missing or busy.
        /// </summary>
        public string Read(string path)
        {
            try
            {
                return File.ReadAllText(Plain(path));
            }
            catch (IOException)
            {
                return null;
            }
        }

        public string Plain(string path)
        {
            return Path.Combine(PlainRoot.FullName, path);
        }

        /// <summary>
        /// Waits up to the given seconds for the condition.
        /// </summary>
        public static void Eventually(Func<bool> condition, int seconds = 90)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(200);
            }
            Assert.True(condition());
        }
    }
}

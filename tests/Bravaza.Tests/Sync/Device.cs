using System;
using System.IO;
using System.Threading;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Filesystem;
using Xunit;

namespace Bravaza.Tests.Sync
{
    /// <summary>
    /// One device's sync: a work folder and a database on the shared encrypted folder, with the
    /// filesystems, queues and providers joined as Synchronizer.Init joins them.
    /// </summary>
    internal class Device
    {
        private EncryptedFilesystem _efs;
        private PlainFilesystem _pfs;
        private PlainFSProvider _plainFSProvider;
        private EncryptedFSProvider _encryptedFSProvider;
        private RetryQueue _retryPlainQueue;
        private RetryQueue _retryEncryptedQueue;

        public Device(DirectoryInfo plainRoot, DirectoryInfo encryptedRoot, DirectoryInfo dbDir)
        {
            PlainRoot = plainRoot;
            EncryptedRoot = encryptedRoot;
            LocalDB.CreateInstance(dbDir, plainRoot);
            DB = LocalDB.Instance;
        }

        public DirectoryInfo PlainRoot { get; private set; }
        public DirectoryInfo EncryptedRoot { get; private set; }
        public ILocalDB DB { get; private set; }

        public void Start()
        {
            var shareFactory = new ShareFactory(PlainRoot, EncryptedRoot, FileCryptFactory.Instance);
            var conflictingJobsQueue = new FSQueue();
            var encryptedJobsFromServer = new FSQueue();
            var fileCryptFactory = new FileCryptFactory();
            _retryPlainQueue = new RetryQueue();
            _retryEncryptedQueue = new RetryQueue();
            _efs = new EncryptedFilesystem(EncryptedRoot, DB, encryptedJobsFromServer, shareFactory, fileCryptFactory);
            _plainFSProvider = new PlainFSProvider(DB, encryptedJobsFromServer, PlainRoot, EncryptedRoot, fileCryptFactory, _retryPlainQueue, _retryEncryptedQueue);
            _efs.StartWatching();
            Assert.True(_efs.InitDone.WaitOne(60000));
            _pfs = new PlainFilesystem(PlainRoot, DB, conflictingJobsQueue, shareFactory, fileCryptFactory);
            _encryptedFSProvider = new EncryptedFSProvider(DB, conflictingJobsQueue, PlainRoot, EncryptedRoot, fileCryptFactory, shareFactory, _retryEncryptedQueue, _retryPlainQueue);
            _pfs.StartWatching();
            Assert.True(_pfs.InitDone.WaitOne(60000));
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
            _efs.StopWatching();
            _pfs.StopWatching();
            _encryptedFSProvider.Dispose();
            _plainFSProvider.Dispose();
            _retryPlainQueue.Dispose();
            _retryEncryptedQueue.Dispose();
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

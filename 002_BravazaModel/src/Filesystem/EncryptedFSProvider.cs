using System;
using System.Collections.Generic;
using System.IO;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using log4net;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Carries the work folder's changes into the encrypted folder: encrypts new and changed
    /// items with their store's key, moves and deletes encrypted items, and keeps the database in
    /// step. Its own writes are marked pending so that the encrypted side does not take them up
    /// before they are committed.
    /// </summary>
    public class EncryptedFSProvider : IDisposable
    {
        private readonly ILocalDB _localDB;
        private readonly DirectoryInfo _plainRoot;
        private readonly DirectoryInfo _encryptedRoot;
        private readonly IFileCryptFactory _fileCryptFactory;
        private readonly IShareFactory _shareFactory;
        private readonly RetryQueue _otherRetryQueue;

        private IQueue _retryQueue;
        private IQueue _queue;
        public event ItemConflictEventHandler ItemConflict;

        public EncryptedFSProvider(ILocalDB localDB, IQueue queue, DirectoryInfo plainRoot, DirectoryInfo encryptedRoot,
                                   IFileCryptFactory fileCryptFactory, IShareFactory shareFactory, RetryQueue ownRetryQueue, RetryQueue otherRetryQueue)
        {
            _localDB = localDB;
            _queue = queue;
            _retryQueue = ownRetryQueue;
            _plainRoot = plainRoot;
            _encryptedRoot = encryptedRoot;
            _fileCryptFactory = fileCryptFactory;
            _shareFactory = shareFactory;
            _otherRetryQueue = otherRetryQueue;
            _queue.ItemInserted += HandleEvent;
            _retryQueue.ItemInserted += HandleEvent;
        }

        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(EncryptedFSProvider))); }
        }
        private static ILog logger;

        public void Dispose()
        {
            if (_queue != null)
                _queue.ItemInserted -= HandleEvent;
            if (_retryQueue != null)
                _retryQueue.ItemInserted -= HandleEvent;
            _queue = null;
            _retryQueue = null;
        }

        /// <summary>
        /// Any failure leaves the database as it was and puts the event in the retry queue.
        /// </summary>
        private void HandleEvent(object sender, ItemInsertedArgs args)
        {
            var item = args.Item.Item;
            if (item == null)
                return;
            // The other direction is still retrying this item; its result wins.
            if (_otherRetryQueue.HasItem(item.Guid))
            {
                Log.InfoFormat("NOT handling event on item {0} ({1}) since it has an event in the retry queue", item.FullRelativePath, item.Guid);
                return;
            }

            DBConnection connection = null;
            var commitGuid = new BravazaGuid();
            var pending = new List<string>();
            try
            {
                if (!_localDB.CreateConnection(out connection, true))
                    throw new UnableToCreateConnectionException();

                var oldItem = _localDB.GetItem(connection, item.Guid);
                pending.Add(Path.Combine(item.EncryptedPath, item.EncryptedName));
                pending.Add(Path.Combine(item.EncryptedPath, item.EncryptedName, Filenames.BravazaFile));
                if (oldItem != null)
                    pending.Add(Path.Combine(oldItem.EncryptedPath, oldItem.EncryptedName));
                pending.ForEach(path => _localDB.PendingCommit(path, commitGuid));

                var plainPath = Path.Combine(_plainRoot.FullName, item.FullRelativePath);
                var plainExists = File.Exists(plainPath) || Directory.Exists(plainPath);
                if (args.Item.OperationArgs.ChangeType == WatcherChangeTypes.Deleted)
                {
                    if (oldItem == null || plainExists)
                    {
                        Log.DebugFormat("Received delete event on {0}, but it still exists or is gone already", item.FullRelativePath);
                        return;
                    }
                    _localDB.DeleteItem(connection, oldItem);
                    DeleteEncrypted(oldItem);
                    Log.InfoFormat("Completed: {0} deleted --> deleted {1}", item.FullRelativePath, Path.Combine(oldItem.EncryptedPath, oldItem.EncryptedName));
                }
                else if (!plainExists)
                {
                    // Gone again before it was encrypted: its delete event follows.
                    Log.DebugFormat("Received {0} event on {1}, but it is gone", args.Item.OperationArgs.ChangeType, item.FullRelativePath);
                    return;
                }
                else
                {
                    // Throws StoreNotFoundException while the store is not there yet.
                    var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(item.StoreGuid);
                    if (oldItem != null)
                        MoveEncrypted(oldItem, item);
                    Encrypt(store, item);
                    item.UpdateEncryptedProperties(_encryptedRoot);
                    if (oldItem == null)
                        _localDB.AddItem(connection, item);
                    else if (!oldItem.FullRelativePath.Equals(item.FullRelativePath, StringComparison.Ordinal))
                        _localDB.RenameItem(connection, item, oldItem.FullRelativePath);
                    else
                        _localDB.UpdateItem(connection, item);
                    Log.InfoFormat("Completed: {0} {1} --> encrypted {2}", item.FullRelativePath, args.Item.OperationArgs.ChangeType, Path.Combine(item.EncryptedPath, item.EncryptedName));
                }
                _localDB.CommitTransaction(connection);
            }
            catch (Exception e)
            {
                Log.Warn("Unable to handle " + args.Item.OperationArgs.ChangeType + " of " + item.FullRelativePath + " - undoing database update", e);
                OnFileConflict(args.Item, e);
                // Dispose drops the queue; a retry pass that was still running drops the event.
                var retryQueue = _retryQueue;
                if (retryQueue != null)
                    retryQueue.Put(args.Item);
            }
            finally
            {
                _localDB.EndConnection(connection);
                pending.ForEach(path => _localDB.FinishedCommit(path, commitGuid));
            }
        }

        /// <summary>
        /// A folder gets its directory and .bravaza file; a file is encrypted from the work folder
        /// through a temporary file, so that a failure leaves the old encrypted file. The file's
        /// checksum and size are those the encryption read.
        /// </summary>
        private void Encrypt(IStore store, IFilesystemObject item)
        {
            var fileCrypt = _fileCryptFactory.CreateFileCrypt(_encryptedRoot);
            var target = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
            var file = item as FileItem;
            if (file == null)
            {
                Directory.CreateDirectory(target);
                fileCrypt.EncryptFolder(store, item.InternalName, item.Path, new FileInfo(Path.Combine(target, Filenames.BravazaFile)), item.Guid, item.ParentGuid,
                                        item.DescriptorVersion, item.CreatedDateTime, item.ModifiedDateTime);
                return;
            }

            var temp = new FileInfo(Path.GetTempFileName());
            try
            {
                fileCrypt.EncryptFile(store, item.InternalName, file.FileVersion, new FileInfo(Path.Combine(_plainRoot.FullName, item.FullRelativePath)), temp,
                                      item.Guid, item.ParentGuid, item.EncryptedPath, item.FullRelativePath, item.NativeId, item.CreatedDateTime, item.ModifiedDateTime, false);
                temp.CopyTo(target, true);
                file.SetChecksum(fileCrypt.GetProperty("checksum")).SetSize(long.Parse(fileCrypt.GetProperty("size")));
            }
            finally
            {
                temp.Delete();
            }
        }

        /// <summary>
        /// A folder that moved takes its encrypted directory along; a file that moved is written
        /// anew at its place, and its old encrypted file goes.
        /// </summary>
        private void MoveEncrypted(IFilesystemObject oldItem, IFilesystemObject item)
        {
            var oldPath = Path.Combine(_encryptedRoot.FullName, oldItem.EncryptedPath, oldItem.EncryptedName);
            var newPath = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
            if (oldPath.Equals(newPath))
                return;
            if (Directory.Exists(oldPath) && !Directory.Exists(newPath))
                Directory.Move(oldPath, newPath);
            else if (File.Exists(oldPath))
                File.Delete(oldPath);
        }

        private void DeleteEncrypted(IFilesystemObject item)
        {
            var path = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
        }

        private void OnFileConflict(QueuedItem args, Exception exception)
        {
            var conflict = ItemConflict;
            if (conflict != null)
                conflict(this, new ItemConflictEventArgs(args, exception));
        }
    }
}

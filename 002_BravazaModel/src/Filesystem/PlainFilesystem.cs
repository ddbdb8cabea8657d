using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using log4net;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// The work folder, watched. Each change to a plain file or folder becomes a Folder or FileItem
    /// with the encrypted name and place it gets, and is queued for the encrypted side.
    /// </summary>
    public class PlainFilesystem : WatchedFilesystem
    {
        private const int MoveWaitTimeout = 4000;

        private static readonly ConcurrentDictionary<BravazaGuid, AutoResetEvent> DeleteWaits = new ConcurrentDictionary<BravazaGuid, AutoResetEvent>();

        private static ILog logger;
        private readonly IFileSystemInformation _fsInfo = new Native.NtfsInformation();

        public PlainFilesystem(DirectoryInfo rootFolder, ILocalDB db, IQueue queue, IShareFactory shareFactory, IFileCryptFactory fileCryptFactory) :
            base(rootFolder, db, queue, false, shareFactory, fileCryptFactory)
        {
        }

        /// <summary>
        /// Raised before a share moved into another share is moved back.
        /// </summary>
        public event EventHandler BeforeReverseMove;

        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(PlainFilesystem))); }
        }

        #region Overrides

        /// <summary>
        /// Finds the item by its file identity, else by its path, else for a rename by its old path.
        /// </summary>
        protected override IFilesystemObject LookUpItem(FileSystemEventArgs e)
        {
            if (DB.IsInTransaction(RelativePath(e.FullPath)))
                throw new ItemInTransactionException();

            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection))
                    throw new UnableToCreateConnectionException();

                IFilesystemObject knownItem = null;
                var identity = _fsInfo.GetFileIdentity(Info(e.FullPath));
                if (identity != null)
                {
                    knownItem = DB.GetItem(connection, identity.Value);
                }
                if (knownItem == null)
                {
                    knownItem = DB.GetItem(connection, RelativePath(e.FullPath));
                }
                var renamed = e as RenamedEventArgs;
                if (knownItem == null && renamed != null)
                {
                    knownItem = DB.GetItem(connection, RelativePath(renamed.OldFullPath));
                }
                return knownItem;
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        /// <summary>
        /// Queues a delete of a known item as it is. Otherwise builds the item from the disk, with
        /// the parent, store and encrypted path of its folder, and queues it when it is new or its
        /// name, place or content changed. A file's content version goes up with its content.
        /// </summary>
        protected override void HandleEvent(IFilesystemObject knownItem, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                if (knownItem != null)
                    Queue.Put(knownItem, e);
                return;
            }

            var info = Info(e.FullPath);
            if (!info.Exists)
            {
                // The item went away before its event was handled.
                if (knownItem != null)
                    Queue.Put(knownItem, new FileSystemEventArgs(WatcherChangeTypes.Deleted, RootFolder.FullName, knownItem.FullRelativePath));
                return;
            }

            AutoResetEvent deleteWait;
            if (e.ChangeType == WatcherChangeTypes.Created && knownItem != null && DeleteWaits.TryGetValue(knownItem.Guid, out deleteWait))
            {
                // The pending delete of this item is half of a move.
                deleteWait.Set();
            }

            var relativePath = RelativePath(e.FullPath);
            var parentPath = Path.GetDirectoryName(relativePath);
            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection, true))
                    throw new UnableToCreateConnectionException();

                IFilesystemObject parent = null;
                if (!string.IsNullOrEmpty(parentPath))
                {
                    parent = DB.GetItem(connection, parentPath);
                    if (parent == null)
                        throw new MissingParentException(new DirectoryInfo(Path.GetDirectoryName(e.FullPath)));
                }

                var knownFolder = knownItem as IFolder;
                if (knownFolder != null && knownFolder.IsStoreRoot())
                {
                    MoveStoreRoot(connection, knownFolder, parent, e);
                    return;
                }

                var guid = knownItem == null ? new BravazaGuid() : knownItem.Guid;
                var encryptedName = knownItem == null ? guid.ToString().Substring(0, 10) + ".bravaza" : knownItem.EncryptedName;
                var encryptedPath = parent == null ? string.Empty : Path.Combine(parent.EncryptedPath, parent.EncryptedName);
                var parentGuid = parent == null ? null : parent.Guid;
                var storeGuid = parent == null ? BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.StoreGuid : parent.StoreGuid;
                var identity = _fsInfo.GetFileIdentity(info);
                var moved = knownItem == null || !relativePath.Equals(knownItem.FullRelativePath, StringComparison.Ordinal);

                IFilesystemObject item;
                var file = info as FileInfo;
                if (file == null)
                {
                    if (!moved)
                        return;
                    item = new Folder(info.Name, parentPath, encryptedName, encryptedPath, guid, parentGuid, storeGuid, identity, info.CreationTimeUtc, info.LastWriteTimeUtc);
                }
                else
                {
                    var knownFile = knownItem as FileItem;
                    var changed = knownFile == null || file.Length != knownFile.Size || Math.Abs((file.LastWriteTimeUtc - knownFile.ModifiedDateTime).TotalSeconds) > 1;
                    if (!moved && !changed)
                        return;
                    item = new FileItem(info.Name, encryptedName, guid, parentGuid, storeGuid, file.Length, knownFile == null ? null : knownFile.Checksum, null, parentPath, encryptedPath,
                                        identity, info.CreationTimeUtc, info.LastWriteTimeUtc, DateTime.MinValue, DateTime.MinValue, 0)
                           {
                               FileVersion = knownFile == null ? 1 : knownFile.FileVersion + (changed ? 1 : 0)
                           };
                }
                item.DescriptorVersion = knownItem == null ? 1 : knownItem.DescriptorVersion + 1;
                Log.DebugFormat("Queues {0} of {1} ({2})", e.ChangeType, relativePath, guid);
                Queue.Put(item, e);
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        /// <summary>
        /// Blocks for up to MoveWaitTimeout and returns true when a create of the same item comes
        /// in that time, so that the delete is part of a move.
        /// </summary>
        protected override bool ReceiveCreateEvent(IFilesystemObject item)
        {
            var waitHandle = new AutoResetEvent(false);
            DeleteWaits[item.Guid] = waitHandle;
            var created = waitHandle.WaitOne(MoveWaitTimeout);
            AutoResetEvent temp;
            DeleteWaits.TryRemove(item.Guid, out temp);
            Log.DebugFormat(created ? "Delete wait was signalled. Do a MOVE instead of a DELETE" : "DELETE event was not aborted - continuing with DELETE");
            return created;
        }

        protected override void OnStarting(JobStartingEventArgs args)
        {
            args.IsIndeterminate = true;
            args.OperationDescription = "Encrypting and uploading files";
            base.OnStarting(args);
        }

        #endregion

        /// <summary>
        /// A share's folder keeps its place in the encrypted tree; only its store's content path
        /// follows it. Moved into another share, it is moved back after BeforeReverseMove.
        /// </summary>
        private void MoveStoreRoot(DBConnection connection, IFolder storeRoot, IFilesystemObject newParent, FileSystemEventArgs e)
        {
            var renamed = e as RenamedEventArgs;
            if (renamed == null)
                return;
            var ownStore = BravazaAppContextFactory.AppContext.CurrentUser.OwnStore;
            if (newParent != null && !newParent.StoreGuid.Equals(ownStore.StoreGuid))
            {
                var handler = BeforeReverseMove;
                if (handler != null)
                    handler(this, EventArgs.Empty);
                Directory.Move(renamed.FullPath, renamed.OldFullPath);
                return;
            }
            var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeRoot.StoreGuid, true);
            store.ContentPath = RelativePath(e.FullPath);
            DB.RenameItem(connection, storeRoot, e.FullPath);
            DB.CommitTransaction(connection);
        }

        private string RelativePath(string fullPath)
        {
            return fullPath.Remove(0, RootFolder.FullName.Length + 1);
        }

        private static FileSystemInfo Info(string fullPath)
        {
            return Directory.Exists(fullPath) ? (FileSystemInfo)new DirectoryInfo(fullPath) : new FileInfo(fullPath);
        }
    }
}

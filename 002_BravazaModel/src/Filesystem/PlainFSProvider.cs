/*
 * Mirrors changes from an encrypted folder tree into a plaintext folder tree and keeps the local
 * database in step with them. Queued watcher events reach HandleEvent through the ItemInserted
 * events of the main queue and of this provider's own retry queue. HandleEvent compares the
 * event's item with the stored item and picks a delete, create, rename/move or content update.
 * Each database change is bracketed by PendingCommit and FinishedCommit for the affected paths,
 * and is committed only after the plaintext side changed successfully. On failure or an ESENT
 * write conflict the event goes back into the own retry queue, which raises ItemInserted again;
 * events without a database item are copied, moved or deleted directly.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Synchronization;
using Microsoft.Isam.Esent.Interop;
using Exception = System.Exception;

namespace Bravaza.Model.Filesystem
{
    public class PlainFSProvider : IDisposable
    {
        /// <summary>
        /// Milliseconds to wait before the single retry of a failed folder move in
        /// RenameOnLocalFilesystem.
        /// </summary>
        private const int MoveRetryWait = 500;
        private readonly ILocalDB _localDB;
        private readonly DirectoryInfo _plainRoot;
        private readonly DirectoryInfo _encryptedRoot;
        private readonly IFileCryptFactory _fileCryptFactory;
        /// <summary>
        /// Only queried: an event is skipped while this queue holds an event for the same item
        /// guid, and this provider never adds to it.
        /// </summary>
        private readonly RetryQueue _otherRetryQueue;

        /// <summary>
        /// Not readonly because Dispose sets both queues to null; PutBackInQueue copies this field
        /// into a local before using it.
        /// </summary>
        private IQueue _retryQueue;
        private IQueue _queue;
        public event ItemConflictEventHandler ItemConflict;

        /// <summary>
        /// Both queues must be non-null here, since HandleEvent is attached to each at once; every
        /// event inserted into either queue from then on runs HandleEvent until Dispose detaches
        /// it.
        /// </summary>
        public PlainFSProvider(ILocalDB localDB, IQueue queue, DirectoryInfo plainRoot, DirectoryInfo encryptedRoot,
                               IFileCryptFactory fileCryptFactory, RetryQueue ownRetryQueue, RetryQueue otherRetryQueue)
        {
            _localDB = localDB;
            _queue = queue;
            _retryQueue = ownRetryQueue;
            _plainRoot = plainRoot;
            _encryptedRoot = encryptedRoot;
            _fileCryptFactory = fileCryptFactory;
            _otherRetryQueue = otherRetryQueue;
            _queue.ItemInserted += HandleEvent;
            _retryQueue.ItemInserted += HandleEvent;
        }

        /// <summary>
        /// The logger is created on first use and cached in the static field below.
        /// </summary>
        private static log4net.ILog Log
        {
            get { return logger ?? (logger = log4net.LogManager.GetLogger(typeof(PlainFSProvider))); }
        }
        private static log4net.ILog logger;


        /// <summary>
        /// Detaches HandleEvent from both queues and drops them; afterwards PutBackInQueue finds no
        /// retry queue and discards requeued events. A second call does nothing thanks to the null
        /// checks.
        /// </summary>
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
        /// Handles one queued event end to end. The connection opened here is ended in the outer
        /// finally whichever branch returns, and a branch that fails commits nothing and requeues
        /// the event instead.
        /// </summary>
        private void HandleEvent(object sender, ItemInsertedArgs args)
        {
            DBConnection connection = null;
            try
            {
                // A failed connection throws and is not requeued, because the only exception
                // caught at this level is an ESENT write conflict.
                if (!_localDB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }
                var item = args.Item.Item;

                // Non-encrypted files
                if (item == null)
                {
                    // Events without a database item are handled by copying or moving files
                    // directly and never touch the database or the commit markers.
                    HandleUnencryptedFile(connection, args.Item.OperationArgs);
                    return;
                }

                if (_otherRetryQueue.HasItem(item.Guid))
                {
                    Log.InfoFormat("NOT handling event on item {0} ({1}) since it has an event in the retry queue", item.FullRelativePath, item.Guid);
                    return;
                }
                Log.DebugFormat("RetryQueue does not have an item with guid {0}, continuing", item.Guid);

                // A missing store stops processing only for the store's own root folder; any other
                // item whose store is missing falls through and is processed like a normal event.
                try
                {
                    // throws exception if store not found
                    BravazaAppContextFactory.AppContext.CurrentUser.GetStore(item.StoreGuid, false);
                }
                catch (StoreNotFoundException)
                {
                    if (item is Folder && ((Folder) item).IsStoreRoot())
                    {
                        Log.DebugFormat(
                            "Received {0} event on object {1}, but its store is not available. Skips this.",
                            args.Item.OperationArgs.ChangeType.ToString(), item.InternalName);
                        return;
                    }
                }

                // First - handle/map the event
                Log.DebugFormat(
                    "HandleEvent called with encrypted file {0} ({1}, {2}), {3}",
                    item.FullRelativePath, item.Guid, args.Item.OperationArgs.FullPath,
                    args.Item.OperationArgs.ChangeType);
                // oldItem is the stored state before this event; null means the item is new to the
                // database, which selects the create branch below.
                var oldItem = _localDB.GetItem(connection, item.Guid);


                FileSystemInfo fsInfo;
                if (args.Item.OperationArgs.ChangeType == WatcherChangeTypes.Deleted)
                {
                    // The encrypted copy is looked for where the database has the item now: the
                    // event's item was read when the event came, and may predate a move.
                    var current = oldItem ?? item;
                    if (current is IFolder)
                    {
                        fsInfo =
                            new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, current.EncryptedPath, current.EncryptedName));
                    }
                    else
                    {
                        fsInfo =
                            new FileInfo(Path.Combine(_encryptedRoot.FullName, current.EncryptedPath, current.EncryptedName));
                    }

                    // The same guid opens the pending-commit marker and closes it in the finally,
                    // so the marker for this path is cleared even if the delete throws.
                    var commitGuid = new BravazaGuid();
                    try
                    {
                        // The database item and the plaintext copy are removed only when the
                        // encrypted copy is really gone; a delete event for something that still
                        // exists only logs.
                        if (!fsInfo.Exists)
                        {
                            var deleted = _localDB.DeleteItem(connection, item);
                            _localDB.PendingCommit(item.FullRelativePath, commitGuid);

                            // A failed plaintext delete requeues the event before the commit, so
                            // the database deletion is not kept and the whole delete is tried
                            // again later.
                            if (!DeleteOnLocalFilesystem(new Collection<IFilesystemObject>(deleted)))
                            {
                                PutBackInQueue(args);
                                return;
                            }
                        }
                        else
                        {
                            Log.DebugFormat("Received delete event on {0}, but it still exists!",
                                            Path.Combine(item.EncryptedPath, item.EncryptedName));
                        }

                        // Reached after a successful delete and also when the encrypted copy still
                        // exists.
                        _localDB.CommitTransaction(connection);
                        Log.Info("Committed delete of " + item.Guid);
                    }
                    finally
                    {
                        _localDB.FinishedCommit(item.FullRelativePath, commitGuid);
                    }
                }
                else
                {
                    if (oldItem == null)
                    {
                        // Create branch: the item is added first, but the insert is committed only
                        // when the plaintext file or folder was written; otherwise the event is
                        // requeued.
                        _localDB.AddItem(connection, item);
                        BravazaGuid commitGuid = new BravazaGuid();
                        try
                        {
                            _localDB.PendingCommit(item.FullRelativePath, commitGuid);
                            if (UpdateLocalFilesystem(item, null))
                            {
                                Log.InfoFormat(
                                    "Completed: {0} updated/created --> updated/created {1}",
                                    Path.Combine(item.EncryptedPath, item.EncryptedName), item.FullRelativePath);
                                _localDB.CommitTransaction(connection);
                            }
                            else
                            {
                                PutBackInQueue(args);
                                return;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception from the create is swallowed here after requeueing, so
                            // it never reaches the outer handler.
                            Log.Warn("Exception when handling create/update - undoing database update", e);
                            PutBackInQueue(args);
                        }
                        finally
                        {
                            _localDB.FinishedCommit(item.FullRelativePath, commitGuid);
                        }
                    }
                    else
                    {
                        // Did our store guid change? Then we have to update the local filesystem too
                        // - e.g. by setting the desktop.ini file correctly or something.
                        bool storeMoved = !oldItem.StoreGuid.Equals(item.StoreGuid);

                        // checksumChanged is set only for two file items whose checksums differ
                        // and whose new FileVersion is higher; for example versions 3 then 4 go
                        // on, while 4 then 4 or 4 then 3 return at once with nothing done.
                        bool checksumChanged = false;
                        FileItem newFile = item as FileItem;
                        FileItem oldFile = oldItem as FileItem;
                        if (newFile != null && oldFile != null &&
                            !newFile.Checksum.Equals(oldFile.Checksum))
                        {
                            Log.DebugFormat("Item's checksum has changed from {0} to {1}", oldFile.Checksum,
                                            newFile.Checksum);

                            if (newFile.FileVersion <= oldFile.FileVersion)
                            {
                                Log.WarnFormat(
                                    "Checksum is changed, but file version is less or equal to current on {0}",
                                    newFile.FullRelativePath);
                                return;
                            }

                            checksumChanged = true;
                        }

                        // The item data should be updated
                        if (!oldItem.Path.Equals(item.Path) || !oldItem.DisplayName.Equals(item.DisplayName))
                        {
                            Log.DebugFormat("Item is moved/renamed from {0} to {1}", oldItem.FullRelativePath,
                                            item.FullRelativePath);

                            // When the content changed too, no rename is done here: NativeId is
                            // cleared and the content update further down writes the file at the
                            // new path and deletes the old plaintext copy.
                            if (checksumChanged)
                            {
                                newFile.NativeId = null;
                            }
                            else
                            {
                                // A plain rename runs when only the letter case differs, or when
                                // the old path exists and the new one does not. The case test
                                // comes first because on a case-insensitive filesystem both
                                // Docs/a.txt and Docs/A.txt report as existing, so the second test
                                // alone would fail.
                                if (OnlyCaseChanged(oldItem.FullRelativePath, item.FullRelativePath) ||
                                    (ItemExistsOnFileSystem(oldItem.FullRelativePath) &&
                                     !ItemExistsOnFileSystem(item.FullRelativePath)))
                                {
                                    _localDB.RenameItem(connection, item, oldItem.FullRelativePath);
                                    BravazaGuid commitGuid = new BravazaGuid();
                                    try
                                    {
                                        // The old and the new path are both marked pending under
                                        // one guid while the move runs, and both markers are
                                        // cleared in the finally.
                                        _localDB.PendingCommit(oldItem.FullRelativePath, commitGuid);
                                        _localDB.PendingCommit(item.FullRelativePath, commitGuid);
                                        // RenameOnLocalFilesystem returns false when neither
                                        // source nor destination exists; the rename then stays
                                        // uncommitted and the event is retried.
                                        if (RenameOnLocalFilesystem(item, oldItem.FullRelativePath))
                                        {
                                            _localDB.CommitTransaction(connection);
                                        }
                                        else
                                        {
                                            Log.Warn("Exception when handling rename/move - undoing database update");
                                            PutBackInQueue(args);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Error("Exception when trying to move/update " + item.FullRelativePath +
                                                  ", undoing database update", e);
                                        PutBackInQueue(args);
                                    }
                                    finally
                                    {
                                        _localDB.FinishedCommit(oldItem.FullRelativePath, commitGuid);
                                        _localDB.FinishedCommit(item.FullRelativePath, commitGuid);
                                    }
                                }

                                // If we already have the new file on the filesystem, just update locally
                                else if (ItemExistsOnFileSystem(item.FullRelativePath))
                                {
                                    Log.DebugFormat(
                                        "Destination already exists on move/rename {0}. Only updates database",
                                        item.FullRelativePath);
                                    // The destination is already present, so only the database is
                                    // renamed and committed, with no filesystem change.
                                    _localDB.RenameItem(connection, item, oldItem.FullRelativePath);
                                    _localDB.CommitTransaction(connection);
                                }

                                // Otherwise, put the event back in the queue to be handled later
                                else
                                {
                                    Log.DebugFormat("Cannot move/rename item - source doesnt't exist: {0}",
                                                    oldItem.FullRelativePath);
                                    // Reached when the old and new paths are both missing from the
                                    // plaintext tree, so the event waits in the retry queue for
                                    // the plaintext side to catch up.
                                    PutBackInQueue(args);
                                }
                            }
                        }


                        // Content or store changes rewrite the plaintext item through
                        // UpdateLocalFilesystem, after any rename handled above.
                        if (checksumChanged || storeMoved)
                        {
                            // create or update the file
                            string fileName = Path.Combine(_plainRoot.FullName, oldItem.FullRelativePath);
                            // The lock probe uses the old path, where the plaintext file sits
                            // before the update; a file in use sends the event back to the retry
                            // queue instead of failing midway.
                            if (File.Exists(fileName))
                            {
                                // check if locked
                                try
                                {
                                    Log.DebugFormat("Checking if file {0} ({1}) is locked", fileName, item.Guid);
                                    // Opening for read and write and closing at once fails if
                                    // another process holds the file open in a conflicting way.
                                    using (File.Open(fileName, FileMode.Open, FileAccess.ReadWrite))
                                    {
                                    }
                                    Log.DebugFormat("File is available for update!");
                                }
                                catch (Exception)
                                {
                                    Log.DebugFormat("File was locked or otherwise unavailable");
                                    PutBackInQueue(args);
                                    return;
                                }
                            }

                            // close read connection because we need to update in
                            // UpdateLocalFilesystem
                            try
                            {
                                _localDB.EndConnection(connection);

                                if (!_localDB.CreateConnection(out connection, true))
                                {
                                    throw new UnableToCreateConnectionException();
                                }

                                // The update runs on the fresh connection and is committed only if
                                // the plaintext side was rewritten.
                                _localDB.UpdateItem(connection, item);

                                BravazaGuid commitGuid = new BravazaGuid();
                                try
                                {
                                    _localDB.PendingCommit(item.FullRelativePath, commitGuid);
                                    if (UpdateLocalFilesystem(item, oldItem))
                                    {
                                        _localDB.CommitTransaction(connection);
                                    }
                                    else
                                    {
                                        Log.Warn("Unable to update local filesystem - undoing database update");
                                        PutBackInQueue(args);
                                    }
                                }
                                finally
                                {
                                    _localDB.FinishedCommit(item.FullRelativePath, commitGuid);
                                }
                            }
                            finally
                            {
                                _localDB.EndConnection(connection);
                            }
                        }
                    }
                }
            }
            catch (EsentWriteConflictException)
            {
                // An ESENT write conflict from any database call above is not treated as an error:
                // the event is simply retried later through the own retry queue.
                Log.Info("Write lock in database --> put item in retryQueue" +
                         args.Item.Item.FullRelativePath);
                PutBackInQueue(args);
            }
            finally
            {
                _localDB.EndConnection(connection);
            }
        }

        /// <summary>
        /// True only when the strings are equal ignoring case but differ ordinally, e.g. a\B.txt
        /// and a\b.txt; identical strings or different names give false.
        /// </summary>
        private bool OnlyCaseChanged(string oldName, string newName)
        {
            return oldName.Equals(newName, StringComparison.OrdinalIgnoreCase) &&
                   !oldName.Equals(newName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Checks the plaintext tree for a file or a folder at the relative path, so either kind
        /// counts as existing.
        /// </summary>
        private bool ItemExistsOnFileSystem(string fullRelativePath)
        {
            string path = Path.Combine(_plainRoot.FullName, fullRelativePath);
            return File.Exists(path) || Directory.Exists(path);
        }

        /// <summary>
        /// Handles events for entries in the encrypted tree that have no database item: renames are
        /// repeated in place, other changes are copied to or deleted from the plaintext folder of
        /// the database parent. Failures are only logged and never requeued.
        /// </summary>
        private void HandleUnencryptedFile(DBConnection connection, FileSystemEventArgs args)
        {
            if (args.ChangeType == WatcherChangeTypes.Renamed)
            {
                string oldFile = ((RenamedEventArgs) args).OldFullPath;
                Log.DebugFormat("Received a move from {0} to {1} of an unencrypted file", oldFile, args.FullPath);
                try
                {
                    // The move happens only if the old path still exists as a file or folder; an
                    // IOException is logged and the event is dropped.
                    if (File.Exists(oldFile))
                        File.Move(oldFile, args.FullPath);
                    else if (Directory.Exists(oldFile))
                        Directory.Move(oldFile, args.FullPath);
                }
                catch (IOException e)
                {
                    // This it the fancy way of saying that it's not fatal that we 
                    // didn't succeed moving this far
                    Log.Warn("Unable to move the unencrypted item " + oldFile + " because of ", e);
                }
                return;
            }

            var file = new FileInfo(args.FullPath);
            // args.Name is the path relative to the watched folder, and its directory part is
            // looked up as an encrypted path; e.g. Name a\b\notes.txt looks up a\b, and that
            // parent's plaintext folder receives the file.
            var parent = _localDB.GetItemByEncryptedPath(connection, Path.GetDirectoryName(args.Name));
            // Without a known parent there is no plaintext location, so the event is dropped.
            if (parent == null)
            {
                Log.DebugFormat("Couldn't copy unencrypted file {0} because parent is missing in db", file.FullName);
                return;
            }
            try
            {
                // Any event whose file still exists, created or changed alike, copies it over the
                // plaintext copy; a missing file is deleted on the plaintext side only for a
                // Deleted event.
                if (file.Exists)
                {
                    Log.DebugFormat("Copying unencrypted file {0} to {1}", file.FullName, parent.FullRelativePath);
                    file.CopyTo(Path.Combine(_plainRoot.FullName, parent.FullRelativePath, file.Name), true);
                }
                else if (args.ChangeType == WatcherChangeTypes.Deleted)
                {
                    Log.DebugFormat("Deleting unencrypted file {0} from {1}", file.Name, parent.FullRelativePath);
                    File.Delete(Path.Combine(_plainRoot.FullName, parent.FullRelativePath, file.Name));
                }
            }
            catch (IOException ioe)
            {
                Log.DebugFormat("IOException when copying or deleting unencrypted file: {0}", ioe.Message);
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot cause a null dereference.
        /// </summary>
        private void OnFileConflict(QueuedItem args, Exception exception)
        {
            var conflict = ItemConflict;
            if (conflict != null)
                conflict(this, new ItemConflictEventArgs(args, exception));
        }

        private void PutBackInQueue(ItemInsertedArgs args)
        {
            if (args.Item.Item == null)
            {
                Log.Debug("Putting unencrypted item event back in queue");
            }
            else if (args.Item.OperationArgs.ChangeType == WatcherChangeTypes.Renamed)
            {
                Log.DebugFormat("Put event back in queue: {0} --> {1}, {2}",
                                ((RenamedEventArgs) args.Item.OperationArgs).OldFullPath,
                                args.Item.Item.FullRelativePath, args.Item.OperationArgs.ChangeType);
            }
            else
            {
                Log.DebugFormat("Put event back in queue: {0}, {1}", args.Item.Item.FullRelativePath,
                                args.Item.OperationArgs.ChangeType);
            }
            // Events are always put in this provider's own retry queue. Its ItemInserted event
            // calls HandleEvent again. Dispose drops the queue, and a retry pass that was still
            // running then drops the event.
            var retryQueue = _retryQueue;
            if (retryQueue != null)
                retryQueue.Put(args.Item);
        }

        /// <summary>
        /// Only the first entry's path is used; a folder there is removed recursively with
        /// everything beneath it. Returns false only when a delete still fails after its retry,
        /// which makes the caller requeue the event.
        /// </summary>
        private bool DeleteOnLocalFilesystem(Collection<IFilesystemObject> items)
        {
            // Nothing was deleted from the database, so there is nothing to remove and the event
            // counts as done.
            if (items == null || items.Count == 0)
                return true;

            string fullPath = Path.Combine(_plainRoot.FullName, items[0].FullRelativePath);
            if (File.Exists(fullPath))
            {
                try
                {
                    File.Delete(fullPath);
                }
                catch (Exception e)
                {
                    try
                    {
                        Log.WarnFormat("Unable to delete file {0} because of {1}, trying again", fullPath, e.Message);
                        // Resetting the attributes to Normal clears flags such as ReadOnly that
                        // make File.Delete throw, then the delete is tried once more.
                        File.SetAttributes(fullPath, FileAttributes.Normal);
                        File.Delete(fullPath);
                    }
                    catch (Exception e2)
                    {
                        Log.Error("Unable to delete file even after retry", e2);
                        return false;
                    }
                }
            }
            else if (Directory.Exists(fullPath))
            {
                try
                {
                    Directory.Delete(fullPath, true);
                }
                catch (Exception e)
                {
                    if (!RetryDelete(e, fullPath))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Neither a file nor a folder exists, which is treated as already deleted and
                // still reported as success.
                Log.Warn("Unencrypted destination doesn't exist on delete (already deleted?)");
            }
            Log.InfoFormat("Completed: {0} deleted --> deleted {1}",
                           Path.Combine(items[0].EncryptedPath, items[0].EncryptedName),
                           fullPath);
            return true;
        }

        /// <summary>
        /// Second attempt at a recursive folder delete: it clears the attributes of the folder, of
        /// every file and of every subfolder beneath it, then deletes again. Returns true when the
        /// folder is gone, including when it vanished before the retry, and false on any other
        /// failure.
        /// </summary>
        private bool RetryDelete(Exception e, string fullPath)
        {
            Log.Warn("Unable to delete directory, trying again", e);
            try
            {
                // Directory plus Normal keeps the entry marked as a directory while dropping
                // ReadOnly and the other flags.
                new DirectoryInfo(fullPath).Attributes = FileAttributes.Directory | FileAttributes.Normal;
            }
            catch (DirectoryNotFoundException)
            {
                return true;
            }
            catch (Exception e2)
            {
                Log.ErrorFormat("Unable to set directory {0} to RW on retry because of {1}", fullPath, e2.Message);
                return false;
            }
            try
            {
                // AllDirectories walks the whole tree, so files at every depth are cleared before
                // the subfolders are.
                foreach (var file in Directory.GetFiles(fullPath, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                foreach (var dir in Directory.GetDirectories(fullPath, "*", SearchOption.AllDirectories))
                {
                    new DirectoryInfo(dir).Attributes = FileAttributes.Directory | FileAttributes.Normal;
                }
                Directory.Delete(fullPath, true);
                return true;
            }
            catch (Exception e2)
            {
                Log.ErrorFormat("Unable to delete directory {0} after retry because of {1}", fullPath, e2.Message);
                return false;
            }
        }

        // Returns true if the filesystem was successfully updated
        private bool UpdateLocalFilesystem(IFilesystemObject item, IFilesystemObject oldItem)
        {
            // fullSrcPath is set only when oldItem is given, that is for updates; a create passes
            // null and has no old copy to delete.
            var fullDstPath = Path.Combine(_plainRoot.FullName, item.FullRelativePath);
            var fullSrcPath = oldItem == null ? null : Path.Combine(_plainRoot.FullName, oldItem.FullRelativePath);
            var fullEncPath = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
            var newFileItem = item as IFileItem;
            if (newFileItem != null)
            {
                // A new IFileCrypt is made for each call; the header is read from the stream
                // first, then the rest is decrypted.
                IFileCrypt fc = _fileCryptFactory.CreateFileCrypt(_encryptedRoot);
                var fileInfo = new FileInfo(fullDstPath);
                try
                {
                    // FileShare.ReadWrite lets the encrypted file be opened while other processes
                    // hold it open for writing.
                    using (FileStream fs = new FileStream(fullEncPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The alignment step below works from the stream position this call leaves
                        // behind.
                        fc.ExtractMetadataAndDescriptor(fs);

                        // An existing plaintext file with the item's last write time and size is
                        // taken as already current and is not rewritten.
                        if (fileInfo.Exists)
                        {
                            if (fileInfo.LastWriteTimeUtc.Equals(newFileItem.ModifiedDateTime))
                            {
                                if (fileInfo.Length.Equals(newFileItem.Size))
                                {
                                    Log.InfoFormat(
                                        "File {0} exists and is unchanged! --> don't update {1} ",
                                        fileInfo.FullName,
                                        Path.Combine(newFileItem.EncryptedPath,
                                                     newFileItem.EncryptedName));
                                    return true;
                                }
                            }
                        }

                        // Moves forward to the next multiple of 1024 bytes, or stays if already on
                        // one: position 100 gives 1024 - 99 - 1 = 924, landing on 1024, and
                        // position 1024 gives 1024 - 1023 - 1 = 0.
                        long seek = 1024L - ((fs.Position - 1) % 1024L) - 1;
                        fs.Seek(seek, SeekOrigin.Current);
                        Log.DebugFormat("Create or update: Reading encrypted file stream {0} from position {1}", fs.Name, fs.Position);

                        // Decryption goes into a temporary file first, so the plaintext file is
                        // overwritten only by a finished copy.
                        var targetFileInfo = new FileInfo(Path.GetTempFileName());
                        try
                        {
                            fc.DecryptFile(fs, targetFileInfo);
                            targetFileInfo.CopyTo(fileInfo.FullName, true);

                            // Times come from the item so the unchanged-file check above can match
                            // this file on a later event.
                            TrySetTimes(newFileItem, fileInfo);

                            return true;
                        }
                        finally
                        {
                            // The temp file is always removed. When the item moved, the old plain
                            // copy is deleted even if decryption failed. The comparison ignores
                            // case, as Windows paths do, so after a case-only rename the file just
                            // written is not deleted as the old copy.
                            targetFileInfo.Delete();
                            if (oldItem != null &&
                                !fullSrcPath.Equals(fullDstPath, StringComparison.OrdinalIgnoreCase))
                            {
                                var oldInfo = new FileInfo(fullSrcPath);
                                if (oldInfo.Exists)
                                {
                                    oldInfo.Delete();
                                }
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (IOException e)
                {
                    // The low 16 bits of the HRESULT hold the Win32 error code; a sharing or lock
                    // violation means another process has the file open, and the caller retries
                    // later.
                    int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                    if (errorCode == (int) Win32ErrorCodes.ERROR_SHARING_VIOLATION
                        || errorCode == (int) Win32ErrorCodes.ERROR_LOCK_VIOLATION)
                    {
                        Log.Error("File was locked for update");
                        return false;
                    }

                    // Every IO failure returns false so the caller requeues; the branches differ
                    // only in what they log.
                    if (fileInfo.Exists)
                    {
                        Log.ErrorFormat("Failed to perform update from {0} ({1})", fullEncPath, item.Guid);
                        return false;
                    }

                    Log.Warn("Got exception when creating file " + fileInfo.FullName, e);
                    return false;
                }
                catch (Exception e)
                {
                    if (fileInfo.Exists)
                    {
                        Log.WarnFormat("Got exception trying to update {0}: {1}", fileInfo.FullName, e.Message);
                    }
                    else
                    {
                        Log.WarnFormat("Got exception trying to create file {0}: {1}", fileInfo.FullName, e);
                    }
                    return false;
                }
            }

            // For folders with an old item, the folder is moved only if the old folder exists and
            // the new one does not; without an old item it is created if missing. In both cases
            // attributes and the share icon are then aligned.
            var folderInfo = new DirectoryInfo(fullDstPath);
            try
            {
                folderInfo.Refresh();
                if (oldItem != null)
                {
                    var oldDirInfo = new DirectoryInfo(Path.Combine(_plainRoot.FullName, oldItem.FullRelativePath));
                    oldDirInfo.Refresh();

                    if (oldDirInfo.Exists && !folderInfo.Exists)
                    {
                        oldDirInfo.MoveTo(folderInfo.FullName);
                        TrySetTimes(item, folderInfo);
                    }
                }
                else
                {
                    if (!folderInfo.Exists)
                        folderInfo.Create();

                    TrySetTimes(item, folderInfo);
                }
                // Gets null when the item is not an IFolder, and then only the share icon is
                // removed.
                HandleStoreChange(item as IFolder, folderInfo);

                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("UnauthorizedAccessException trying to update folder", e);
                return false;
            }
            catch (Exception e)
            {
                if (folderInfo.Exists)
                {
                    Log.WarnFormat("Got exception when updating folder {0}: {1}", folderInfo.FullName, e);
                }
                else
                {
                    Log.WarnFormat("Got exception when creating folder {0}: {1}", folderInfo.FullName, e);
                }
                return false;
            }
        }

        /// <summary>
        /// A store root gets its desktop.ini handled from the matching encrypted folder; any other
        /// folder has the share icon removed.
        /// </summary>
        private void HandleStoreChange(IFolder folder, DirectoryInfo dir)
        {
            AlignFolderAttributes(folder);

            if (folder != null && folder.IsStoreRoot())
            {
                var dirinfo =
                    new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, folder.EncryptedPath, folder.EncryptedName));
                ShareFactory.HandleDesktopIniFile(dirinfo, dir, false);
            }
            else
            {
                ShareFactory.RemoveShareIcon(dir);
            }
        }

        /// <summary>
        /// Sets creation and last write times from the item in UTC. On an IOException it waits 100
        /// ms and retries once by path, and only a failure of that retry is logged and ignored;
        /// other exceptions from the first attempt reach the caller.
        /// </summary>
        private void TrySetTimes(IFilesystemObject item, FileSystemInfo newItem)
        {
            string fullPath = Path.Combine(_plainRoot.FullName, item.FullRelativePath);
            try
            {
                newItem.CreationTimeUtc = item.CreatedDateTime.ToUniversalTime();
                newItem.LastWriteTimeUtc = item.ModifiedDateTime.ToUniversalTime();
            }
            catch (IOException)
            {
                try
                {
                    Log.DebugFormat("Got IOException first time when trying to set times on {0}, trying again",
                                    newItem.FullName);
                    Thread.Sleep(100);
                    File.SetCreationTimeUtc(fullPath, item.CreatedDateTime.ToUniversalTime());
                    File.SetLastWriteTimeUtc(fullPath, item.ModifiedDateTime.ToUniversalTime());
                    Log.DebugFormat("Setting times on {0} worked the second time!", newItem.FullName);
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Unable to set created or modified dates on {0} because of {1}",
                                   item.FullRelativePath, e.Message);
                }
            }
        }

        /// <summary>
        /// Copies the ReadOnly flag from the encrypted folder onto the plaintext folder and leaves
        /// other attributes unchanged. Does nothing for a null item or when either folder is
        /// missing.
        /// </summary>
        private void AlignFolderAttributes(IFolder item)
        {
            if (item == null)
                return;

            DirectoryInfo dir = new DirectoryInfo(Path.Combine(_plainRoot.FullName, item.FullRelativePath));
            dir.Refresh();
            if (!dir.Exists)
                return;

            if (Directory.Exists(Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName)))
            {
                var di =
                    new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName));
                if ((di.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    Log.DebugFormat("Setting {0} to readonly since {1} is readonly", item.FullRelativePath, di.FullName);
                    dir.Attributes = (dir.Attributes | FileAttributes.ReadOnly);
                }
                else
                {
                    Log.DebugFormat("Setting {0} to not-readonly since {1} is not-readonly", item.FullRelativePath,
                                    di.FullName);
                    dir.Attributes = dir.Attributes & ~FileAttributes.ReadOnly;
                }
            }
        }

        // Returns false if the file that's supposed to be renamed doesn't exist
        // and the destination doesn't exist either
        private bool RenameOnLocalFilesystem(IFilesystemObject item, string oldPath)
        {
            // oldPath may be relative or already under the plain root; a relative one is joined to
            // the root first.
            string fullPath = Path.Combine(_plainRoot.FullName, item.FullRelativePath);
            if (!oldPath.StartsWith(_plainRoot.FullName))
            {
                oldPath = Path.Combine(_plainRoot.FullName, oldPath);
            }
            // A file is moved only when the source exists and nothing, file or folder, sits at the
            // destination; a missing source is fine only if the destination already exists.
            if (item is IFileItem)
            {
                if (File.Exists(oldPath) && !File.Exists(fullPath) && !Directory.Exists(fullPath))
                {
                    Log.InfoFormat(
                        "Moving file {0} to {1} as a rename operation",
                        oldPath, fullPath);
                    File.Move(oldPath, fullPath);
                    File.SetCreationTimeUtc(fullPath,
                                            item.CreatedDateTime);
                    File.SetLastWriteTimeUtc(fullPath,
                                             item.ModifiedDateTime);
                }
                else if (!File.Exists(oldPath))
                {
                    Log.Warn("File to move/rename doesn't exist: " + oldPath);
                    if (File.Exists(fullPath))
                    {
                        Log.Info("- but destination already exists, so no error");
                    }
                    else
                    {
                        return false; // NB: False to put back in queue
                    }
                }
                else if (File.Exists(fullPath))
                {
                    // There.. that's the advantage of windows folders being case-insensitive..
                    // this can happen as we rename stuff locally
                    if (OnlyCaseChanged(oldPath, fullPath))
                    {
                        // Source and destination both exist here, which for a case-only rename is
                        // the same file on a case-insensitive filesystem; File.Move then applies
                        // the new case.
                        File.Move(oldPath, fullPath);
                    }
                        // Don't put back in queue since it's already updated as expected
                    else
                    {
                        Log.Warn("Destination already exists on move/rename: " + fullPath);
                    }
                }
            }
            else
            {
                // Same rules as for files, but a failed move is tried once more after
                // MoveRetryWait ms, and a second IOException propagates to the caller, which
                // requeues the event.
                if (Directory.Exists(oldPath) && !File.Exists(fullPath) && !Directory.Exists(fullPath))
                {
                    var dir = new DirectoryInfo(oldPath);
                    dir.Refresh();
                    Log.InfoFormat(
                        "Moving folder {0} to {1}",
                        oldPath, fullPath);
                    try
                    {
                        dir.MoveTo(fullPath);
                    }
                    catch (IOException e)
                    {
                        Log.Warn("IOException when trying to move, trying again", e);
                        Thread.Sleep(MoveRetryWait);
                        dir.MoveTo(fullPath);
                    }
                    try
                    {
                        // A failure to set folder times is only logged, so the move still counts
                        // as done.
                        Directory.SetCreationTimeUtc(fullPath, item.CreatedDateTime);
                        Directory.SetLastWriteTimeUtc(fullPath, item.ModifiedDateTime);
                    }
                    catch (IOException e)
                    {
                        Log.DebugFormat("IOException trying to set times on {0}: {1}", dir.FullName, e.Message);
                    }
                }
                else if (!Directory.Exists(oldPath))
                {
                    Log.Warn("Directory to move/rename doesn't exist: " + oldPath);
                    if (Directory.Exists(fullPath))
                    {
                        Log.Info("- but destination already exists, so no error");
                    }
                    else
                    {
                        Log.Warn("Directory to move/rename doesn't exist: " + oldPath);
                    }
                }
                else if (Directory.Exists(fullPath))
                {
                    // There.. that's the advantage of windows folders being case-insensitive..
                    // this can happen as we rename stuff locally
                    if (OnlyCaseChanged(oldPath, fullPath))
                    {
                        // A case-only folder rename goes through a temporary sibling named by a
                        // new guid, so neither move has a source and destination naming the same
                        // folder.
                        string tmpPath = Path.Combine(Path.GetDirectoryName(oldPath), new BravazaGuid().ToString());
                        Directory.Move(oldPath, tmpPath);
                        Directory.Move(tmpPath, fullPath);
                        new DirectoryInfo(fullPath).Refresh();
                    }
                        // Don't put back in queue since it's already updated as expected
                    else
                    {
                        Log.Warn("Destination already exists on move/rename: " + fullPath);
                    }
                }
            }
            // Reached by every path that does not return false, including those that only logged a
            // warning.
            Log.InfoFormat("Completed: {0} changed --> renamed/moved from {1} to {2}",
                           Path.Combine(item.EncryptedPath, item.EncryptedName),
                           oldPath,
                           fullPath);
            return true;
        }
    }
}

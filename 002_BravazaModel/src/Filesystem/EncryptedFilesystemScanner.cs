using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Bravaza.Model.Exceptions;
using log4net;
using Bravaza.Common;
using Bravaza.Model.Database;

namespace Bravaza.Model.Filesystem
{
    public class EncryptedFilesystemScanner : FilesystemScanner
    {
        private static ILog logger;

        private IFileCryptFactory _fileCryptFactory;
        public EncryptedFilesystemScanner(DirectoryInfo rootFolder, ILocalDB localDB, IFileCryptFactory fileCryptFactory) : base(rootFolder, localDB)
        {
            _fileCryptFactory = fileCryptFactory;
        }

        private static ILog Log { get { return logger ?? (logger = LogManager.GetLogger(typeof(EncryptedFilesystemScanner))); } }

        public override bool Ignored(FileSystemInfo item)
        {
            // These marker names are kept, even though they do not end in .bravaza and the rule
            // below would otherwise drop them.
            if (item.Name.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (item.Name.Equals(".shared.bravaza", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (item.Name.Equals(".dropbox", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // A hidden system item is dropped before the extension check. Exists is tested first
            // because Attributes is read from the disk.
            if (item.Exists && item.Attributes.HasFlag(FileAttributes.Hidden) && item.Attributes.HasFlag(FileAttributes.System))
            {
                return true;
            }

            if (!item.Name.EndsWith(".bravaza", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (item.Name.Equals(".verify.bravaza", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // This comparison is case sensitive.
            if (item.Name.Contains("conflicted copy"))
            {
                // Skip Dropbox file conflits carrying this name
                return true;
            }

            return false;
        }

        protected override string ItemRelativePath(IFilesystemObject item)
        {
            return Path.Combine(item.EncryptedPath, item.EncryptedName);
        }

        protected override void CheckItem(FileSystemInfo item, ConcurrentQueue<FileSystemEventArgs> changes, BravazaGuid syncId)
        {
            // Marker files are listed for Ignored but never checked here as items. A folder's own
            // .bravaza file is read in place of the folder, further down.
            if (item.Name.Equals(".shared.bravaza", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (item.Name.Equals(".bravaza", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // This is the path relative to the root. It relies on FullName starting with the root
            // path followed by one separator.
            var relativePath = item.FullName.Remove(0, RootFolder.FullName.Length + 1);
            var fileCrypt = _fileCryptFactory.CreateFileCrypt(RootFolder);
            // A folder's metadata is stored in a .bravaza file inside it. If that file is
            // missing, the folder is skipped.
            var filePath = (item is FileInfo) ? item.FullName : Path.Combine(item.FullName, ".bravaza");

            if (!File.Exists(filePath))
            {
                return;
            }

            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }

                IFilesystemObject dbItem;
                // Fast path: a known encrypted item whose timestamps and size match is only
                // stamped with syncId, so it is never opened or decrypted.
                if (IsEncrypted(item))
                {
                    dbItem = DB.GetItemByEncryptedPath(connection, item.FullName.Remove(0, RootFolder.FullName.Length + 1));

                    // Adding a check here first to see if it is known and unchanged, then updating sync id only
                    // This is only done if something is known, if we have something unknown, we have to open the file
                    if (dbItem != null && !EncryptedPropertiesChanged(item, dbItem))
                    {
                        // Each check commits on its own connection, so items are handled
                        // independently of one another.
                        DB.SetItemExisting(connection, dbItem.Guid, syncId);
                        DB.CommitTransaction(connection);
                        return;
                    }
                }
                else
                {
                    dbItem = null;
                }

                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (IsEncrypted(item))
                    {
                        try
                        {
                            fileCrypt.ExtractMetadataAndDescriptor(fs);
                        }
                        catch (StoreNotFoundException e)
                        {
                            Log.Warn("Store not found for item " + e.StoreGuid);
                            // Returning here does not stamp syncId, so the item may be reported as
                            // deleted at the end of Changes.
                            return;
                        }
                        catch (CryptographicException)
                        {
                            // The item is encrypted using another user's keys
                            if (dbItem != null)
                            {
                                // An item that cannot be decrypted is kept as existing only if it
                                // has a NativeId. Otherwise the later scan reports it as deleted.
                                if (dbItem.NativeId != null)
                                {
                                    DB.SetItemExisting(connection, dbItem.Guid, syncId);
                                }
                            }
                            DB.CommitTransaction(connection);
                            return;
                        }
                    }

                    if (IsEncrypted(item) && dbItem == null) // This may be a rename to an existing file
                    {
                        // No database item was found at the encrypted path, so the lookup is tried
                        // again by the guid stored in the file metadata.
                        dbItem = DB.GetItem(connection, new BravazaGuid(fileCrypt.GetProperty("guid")));
                    }

                    if (IsEncrypted(item) && dbItem == null)
                    {
                        // According to the filecrypt, the item is new to the db, however it was not found with its guid
                        // This could case be a delete, and a rename in a checkout situation, find the item based on the
                        // path and name instead of the guid, since the guid might be a new one (since renames cause guid
                        // updates)
                        string filesystemPath = null;
                        // With no parent, the name is taken as relative to the root. If the parent
                        // is unknown, no path is built and the item falls through as created.
                        string parentGuid = fileCrypt.GetProperty("parent");
                        if (string.IsNullOrEmpty(parentGuid))
                        {
                            filesystemPath = fileCrypt.GetProperty("name");
                        }
                        else
                        {
                            var parent = DB.GetItem(connection, new BravazaGuid(parentGuid));
                            if (parent != null)
                            {
                                filesystemPath = Path.Combine(parent.FullRelativePath, fileCrypt.GetProperty("name"));
                            }
                        }

                        if (filesystemPath != null)
                        {
                            dbItem = DB.GetItem(connection, filesystemPath);
                            if (dbItem != null)
                            {
                                // The user has probably combined an delete and an add in a case where is checks out a file
                                // delete it, and create a new one as part of a rename
                                // The filecrypt may already contain the new name and guid as well as contentguids
                                DB.DeleteItem(connection, dbItem);
                                // The plain copy is deleted from the working folder so that the
                                // item can be recreated from the encrypted file under its new
                                // identity.
                                var	deletePath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, dbItem.FullRelativePath);
                                if (dbItem.Type == "Folder") 
                                {
                                    // The folder is deleted recursively, which removes its whole
                                    // plain subtree; a plain copy that is already gone is skipped.
                                    if (Directory.Exists(deletePath))
                                        Directory.Delete(deletePath, true);
                                }
                                else if (File.Exists(deletePath))
                                {
                                    File.Delete(deletePath);
                                }

                                changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Created, RootFolder.FullName, relativePath));
                                DB.CommitTransaction(connection);
                                return;
                            }
                        }
                    }

                    if (dbItem == null)
                    {
                        if (IsEncrypted(item))
                        {
                            // The item is unknown (new???) and should be added in this sync session
                            changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Created, RootFolder.FullName, relativePath));
                        }
                        // Non-encrypted items that are not in the database are skipped without any
                        // event.
                        return;
                    }

                    var itemParent = Path.GetFileName(dbItem.EncryptedPath);
                    var encryptedFolderName = Path.GetDirectoryName(item.FullName);
                    // Items directly under the root have an empty parent name, which matches an
                    // empty name from the encrypted path of a root item.
                    var parentName = encryptedFolderName.Equals(RootFolder.FullName) ? string.Empty : Path.GetFileName(encryptedFolderName);
                    // A content change takes priority. In that case a rename is not also reported
                    // for this item in the same scan.
                    if (PropertiesChanged(fileCrypt, dbItem))
                    {
                        changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Changed, RootFolder.FullName, relativePath));
                    }
                    else if (!parentName.Equals(itemParent, StringComparison.Ordinal) || !dbItem.EncryptedName.Equals(item.Name, StringComparison.Ordinal))
                    {
                        var oldFullPath = Path.Combine(dbItem.EncryptedPath, dbItem.EncryptedName);
                        changes.Enqueue(new RenamedEventArgs(WatcherChangeTypes.Renamed, RootFolder.FullName, relativePath, oldFullPath));
                        // This is recorded so that deleted children under the old path can be
                        // redirected when Changes runs its final pass.
                        PathChanges[oldFullPath] = relativePath;
                        Log.DebugFormat("Found move/rename of {0} to {1}", oldFullPath, relativePath);
                    }
                    else if (item is DirectoryInfo && File.Exists(Path.Combine(item.FullName, ".shared.bravaza")))
                    {
                        try
                        {
                            var sharedConfig = File.ReadAllText(Path.Combine(item.FullName, ".shared.bravaza"));
                            // The expected format is "<storeGuid> <version>". Any parse failure
                            // lands in the catch below and is treated as a change.
                            var sharedTokens = sharedConfig.Split(' ');
                            var storeGuid = new BravazaGuid(sharedTokens[0]);
                            var storeVersion = Int64.Parse(sharedTokens[1]);

                            var store = LocalDB.Instance.GetStore(connection, storeGuid)
                                ?? BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeGuid, false);
                            if (store.Version < storeVersion)
                            {
                                Log.DebugFormat("Found store root that has version increased from {0} to {1} at {2}", store.Version, storeVersion, relativePath);
                                changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Changed, RootFolder.FullName, relativePath));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Got exception when examining .shared.bravaza in folder " + relativePath, ex);
                            changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Changed, RootFolder.FullName, relativePath));
                        }
                    }

                    DB.SetItemExisting(connection, dbItem.Guid, syncId);
                    DB.CommitTransaction(connection);
                }
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        private bool EncryptedPropertiesChanged(FileSystemInfo item, IFilesystemObject knownItem)
        {
            bool changed = false;
            // A difference under one second counts as unchanged, in either direction.
            if (Math.Abs((item.CreationTimeUtc - knownItem.EncryptedCreated).TotalSeconds) >= 1)
            {
                changed = true;
            }
            else if (Math.Abs((item.LastWriteTimeUtc - knownItem.EncryptedModified).TotalSeconds) >= 1)
            {
                changed = true;
            }

            if (!changed)
            {
                var knownFile = knownItem as FileItem;
                // The cast assumes that a FileItem in the database always matches a file on disk.
                // A folder found where a file was recorded would throw here.
                if (knownFile != null && knownFile.EncryptedSize != ((FileInfo)item).Length)
                {
                    changed = true;
                }
            }

            return changed;
        }

        private bool PropertiesChanged(IFileCrypt fileCrypt, IFilesystemObject knownItem)
        {
            bool changed = false;
            // The stored text is parsed and then marked as UTC without any conversion.
            var createdFromFile = DateTime.SpecifyKind(DateTime.Parse(fileCrypt.GetProperty("created")), DateTimeKind.Utc);
            var modifiedFromFile = DateTime.SpecifyKind(DateTime.Parse(fileCrypt.GetProperty("modified")), DateTimeKind.Utc);

            var fileItem = knownItem as IFileItem;
            if (fileItem != null)
            {
                if (fileItem.Size != Int64.Parse(fileCrypt.GetProperty("size")))
                {
                    changed = true;
                }

                // Here the limit is strictly greater than one second, while
                // EncryptedPropertiesChanged uses one second or more.
                if (Math.Abs((createdFromFile - knownItem.CreatedDateTime).TotalSeconds) > 1 || Math.Abs((modifiedFromFile - knownItem.ModifiedDateTime).TotalSeconds) > 1)
                {
                    changed = true;
                }
            }

            // A name is compared only when nothing else has changed. The comparison is ordinal, so
            // a change in case alone counts as a change.
            if (!changed && !knownItem.InternalName.Equals(fileCrypt.GetProperty("name"), StringComparison.Ordinal))
            {
                changed = true;
            }
            return changed;
        }
        private bool IsEncrypted(FileSystemInfo item)
        {
            return item.Name.EndsWith(".bravaza", StringComparison.OrdinalIgnoreCase);

        }

    }
}

/*
 * Scans a plain, unencrypted folder tree. Ignored drops system, temporary and lock files.
 * CheckItem matches each entry to a database item, first by NTFS file identity and then by
 * relative path, and stores the identity when only the path matched. An unknown entry gives a
 * Created event, but only at the root or inside a folder the database knows, which ItemIsKnown
 * decides. A file whose size or timestamps differ gives a Changed event, and a different stored
 * location gives a Renamed event or, for a store root, an in-place rename. Every matched item is
 * then marked existing with the sync id.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using log4net;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;

namespace Bravaza.Model.Filesystem
{
    public class PlainFilesystemScanner : FilesystemScanner
    {
        private static ILog logger;


        public PlainFilesystemScanner(DirectoryInfo rootFolder, ILocalDB localDB) : base(rootFolder, localDB)
        {
            
        }

        private static ILog Log { get { return logger ?? (logger = LogManager.GetLogger(typeof(PlainFilesystemScanner))); } }

        public override bool Ignored(FileSystemInfo item)
        {
            // The Exists check keeps attributes of a vanished entry from being tested. Hidden
            // entries are skipped when they are also System or when their name starts with "~".
            if (item.Exists && item.Attributes.HasFlag(FileAttributes.Hidden))
            {
                if (item.Attributes.HasFlag(FileAttributes.System))
                {
                    return true;
                }
                if (item.Name.StartsWith("~", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            // These names are skipped whatever their attributes.
            if (item.Name.Equals("desktop.ini", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (item.Name.Equals(".DS_Store", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Unlike the other name checks, this match is case-sensitive.
            if (item.Name.Equals("Getting Started With Bravaza.pdf"))
            {
                return true;
            }
            // Names like "~foo.tmp" are skipped even when not hidden.
            if (item.Name.StartsWith("~", StringComparison.OrdinalIgnoreCase) && item.Name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // A non-folder named with exactly eight characters and no extension is skipped. For
            // example, "ABCDEFGH" is skipped, while "ABCDEFGH.txt" or a folder "ABCDEFGH" is not.
            if (item.Name.Length == 8 && !Path.HasExtension(item.Name) && !item.Attributes.HasFlag(FileAttributes.Directory))
            {
                return true;
            }
            if (item.Name.StartsWith("ppt", StringComparison.OrdinalIgnoreCase) && item.Name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (item.Name.StartsWith("pub", StringComparison.OrdinalIgnoreCase) && item.Name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Names ending in ".laccdb" are skipped, with case ignored.
            if (item.Name.EndsWith(".laccdb", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        protected override string ItemRelativePath(IFilesystemObject item)
        {
            // Deleted events for plain items use the stored relative path as it is.
            return item.FullRelativePath;
        }

        protected override void CheckItem(FileSystemInfo item, ConcurrentQueue<FileSystemEventArgs> changes, BravazaGuid syncId)
        {
            var relativePath = item.FullName.Remove(0, RootFolder.FullName.Length + 1);
            // May be null; the lookup then falls back to the path alone.
            var fileIdentity = FSInfo.GetFileIdentity(item);

            IFilesystemObject dbItem = null;

            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }

                if (fileIdentity != null)
                {
                    dbItem = DB.GetItem(connection, fileIdentity.Value);
                }
                if (dbItem == null)
                {
                    dbItem = DB.GetItem(connection, relativePath);
                    if (dbItem != null)
                    {
                        // The current identity is stored on a path match so the next scan can find
                        // the item by identity even if it is renamed.
                        dbItem.NativeId = fileIdentity;
                        DB.UpdateItem(connection, dbItem);
                    }
                }

                if (dbItem == null)
                {
                    Log.Debug("Adding unknown item " + relativePath);

                    var containingFolder = Path.GetDirectoryName(relativePath);
                    // The parent test uses the relative folder path. For an entry inside an
                    // unknown folder, nothing is queued and the item is not marked existing.
                    if (string.IsNullOrEmpty(containingFolder) || ItemIsKnown(connection, containingFolder))
                    {
                        changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Created, RootFolder.FullName, relativePath));
                    }
                    else
                    {
                        Log.Debug("No, not adding since parent is also unknown");
                    }

                    DB.CommitTransaction(connection);
                    return;
                }

                try
                {
                    var dbItemPath = dbItem.FullRelativePath;
                    var finfo = item as FileInfo;
                    var dbFileItem = dbItem as IFileItem;
                    if (finfo != null && dbFileItem != null)
                    {
                        // Only file-to-file matches are compared. The tolerance is over one
                        // second, so a 1.5 s timestamp gap counts as a change and exactly 1.0 s
                        // does not; any size difference counts.
                        if (finfo.Length != dbFileItem.Size || Math.Abs((finfo.CreationTimeUtc - dbFileItem.CreatedDateTime).TotalSeconds) > 1 || Math.Abs((finfo.LastWriteTimeUtc - dbFileItem.ModifiedDateTime).TotalSeconds) > 1)
                        {
                            Log.Debug("Adds a change event for " + relativePath);
                            changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Changed, RootFolder.FullName, relativePath));
                        }
                    }

                    // Ordinal full-path comparison, so a change of case alone also counts as a
                    // move.
                    if (!item.FullName.Equals(Path.Combine(RootFolder.FullName, dbItemPath), StringComparison.Ordinal))
                    {
                        var dbFolder = dbItem as IFolder;

                        if (dbFolder != null && dbFolder.IsStoreRoot())
                        {
                            // A moved store root updates the store's content path and renames the
                            // database item directly instead of queuing a Renamed event.
                            var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(dbFolder.StoreGuid, true);
                            store.ContentPath = item.FullName.Remove(0, RootFolder.FullName.Length + 1);
                            DB.RenameItem(connection, dbItem, item.FullName);
                        }
                        else
                        {
                            var containingFolder = Path.GetFileName(Path.GetDirectoryName(item.FullName));
                            var dbParentFolderName = Path.GetFileName(Path.GetDirectoryName(Path.Combine(RootFolder.FullName, dbItemPath)));
                            // Only the entry name and its parent folder's name are compared, not
                            // full paths. A move into a different folder with the same name falls
                            // to the else branch and queues nothing.
                            if (!item.Name.Equals(Path.GetFileName(dbItemPath)) || containingFolder != null && ( !containingFolder.Equals(dbParentFolderName)))
                            {
                                changes.Enqueue(new RenamedEventArgs(
                                    WatcherChangeTypes.Renamed,
                                    RootFolder.FullName,
                                    relativePath,
                                    dbItemPath));
                                // Lets Changes() rewrite paths of unmatched items under this old
                                // path.
                                PathChanges[dbItemPath] = relativePath;
                                Log.DebugFormat("Found move/rename of {0} to {1}", dbItemPath, item.Name);
                            }
                            else
                            {
                                Log.Debug("Move/rename of " + dbItemPath + " is handled earlier");
                            }
                        }
                    }

                    // Marks the item as found in this scan, so Changes() will not report it as
                    // deleted.
                    DB.SetItemExisting(connection, dbItem.Guid, syncId);
                }
                catch (StoreNotFoundException)
                {
                    // The item is deleted without being marked existing.
                    DB.DeleteItem(connection, dbItem);
                }
                DB.CommitTransaction(connection);
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        private bool ItemIsKnown(DBConnection connection, string relativePath)
        {
            // The folder must exist on disk. It is then looked up by NTFS identity first and by
            // relative path second.
            var folder = new DirectoryInfo(Path.Combine(RootFolder.FullName, relativePath));
            if (!folder.Exists)
            {
                return false;
            }

            var folderNativeId = new Native.NtfsInformation().GetFileIdentity(folder);
            if (folderNativeId != null && DB.GetItem(connection, folderNativeId.Value) != null)
            {
                return true;
            }

            if (DB.GetItem(connection, relativePath) != null)
            {
                return true;
            }

            return false;
        }


    }
}

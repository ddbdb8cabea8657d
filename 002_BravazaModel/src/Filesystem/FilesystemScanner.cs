/*
 * Finds what changed under a root folder since the last scan by matching every entry on disk
 * against the local database, then reporting database items that were not matched as deleted.
 * Changes() makes a fresh sync id and starts one task per non-ignored entry, and each task runs
 * the subclass's CheckItem. The tasks share one ConcurrentQueue for Created, Changed and Renamed
 * events and pass the sync id to the database for items they find. After all tasks finish, the
 * database items read back for that sync id become Deleted events. Before that, their paths are
 * rewritten using the old-to-new renames that CheckItem recorded in PathChanges.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using log4net;
using Bravaza.Common;
using Bravaza.Model.Database;

namespace Bravaza.Model.Filesystem
{
    public abstract class FilesystemScanner : IFilesystemScanner
    {
        private static ILog logger;

        private readonly DirectoryInfo _rootFolder;
        private readonly ILocalDB _db;

        /// <summary>
        /// NTFS identity source that subclasses reach through FSInfo to match an entry to its
        /// database item even after it is moved.
        /// </summary>
        private readonly IFileSystemInformation _fsi = new Native.NtfsInformation();

        /// <summary>
        /// Maps an old relative path to its new one for each rename CheckItem finds; the tasks
        /// write it and Changes reads it only after they have all finished.
        /// </summary>
        private readonly Dictionary<string, string> pathChanges = new Dictionary<string, string>();

        protected FilesystemScanner(DirectoryInfo rootFolder, ILocalDB db)
        {
            // Both arguments are required; the exception carries no parameter name.
            if (rootFolder == null || db == null)
            {
                throw new ArgumentNullException();
            }

            if (!rootFolder.Exists)
            {
                throw new ArgumentException("Root folder does not exist", "rootFolder");
            }

            _rootFolder = rootFolder;
            _db = db;
        }

        protected DirectoryInfo RootFolder { get { return _rootFolder; }}
        protected Dictionary<string, string> PathChanges { get { return pathChanges; }}
        protected IFileSystemInformation FSInfo { get { return _fsi; }}

        protected ILocalDB DB { get { return _db; }}

        private static ILog Log { get { return logger ?? (logger = LogManager.GetLogger(typeof(FilesystemScanner))); } }
        
        /// <summary>
        /// Gets all the changes to the filesystem since last sync up
        /// </summary>
        public FileSystemEventArgs[] Changes()
        {
            // A new id for every call. CheckItem passes it to SetItemExisting for items it finds,
            // and GetItems below reads items back by the same id.
            var syncId = new BravazaGuid();

            var startTime = DateTime.Now;
            var changes = new ConcurrentQueue<FileSystemEventArgs>();

            // ToList runs the query at once, so a task is started for every entry at every depth
            // before any waiting begins; null entries and those Ignored rejects get no task.
            var tasks = (from item in _rootFolder.EnumerateFileSystemInfos("*", SearchOption.AllDirectories) where item != null && !Ignored(item) select Task.Factory.StartNew(() => CheckItem(item, changes, syncId))).ToList();
            
            try
            {
                Task.WaitAll(tasks.ToArray());
            }
            catch (AggregateException ex)
            {
                // A failing task is logged and the scan goes on. That entry adds no event, and the
                // events other tasks queued are still returned.
                Log.Error("Got aggregateException when checking items: ",  ex);
                foreach (var innerEx in ex.InnerExceptions)
                {
                    Log.Error("          Inner exception: ", innerEx);
                }
            }
            finally
            {
                Log.InfoFormat("Time used handling {0} tasks in {1} startup: {2:F3} s", tasks.Count, GetType(), (DateTime.Now - startTime).TotalSeconds);
            }

            DBConnection connection = null;
            Cursor itemCursor = null;
            try
            {
                if (!DB.CreateConnection(out connection, true))
                {
                    throw new Bravaza.Model.Exceptions.UnableToCreateConnectionException();
                }

                itemCursor = DB.StartGetItems(connection);
                
                // Items arrive in batches through the cursor, and the loop stops at the first
                // empty batch.
                var items = DB.GetItems(itemCursor, syncId);
                while (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        foreach (var pathChange in PathChanges)
                        {
                            // StartsWith without a comparison argument is culture-sensitive. An
                            // item whose path begins with a renamed folder's old path has that
                            // prefix swapped for the new one, so its location follows the rename.
                            if (item.Path.StartsWith(pathChange.Key))
                            {
                                Log.DebugFormat("Changing path in deleted item {0} to {1}", item.InternalName, pathChange.Value);
                                item.Path = item.Path.ReplaceFirst(pathChange.Key, pathChange.Value);
                            }
                        }

                        // An item with no encrypted path cannot be named in an event, so it is
                        // deleted from the database instead of being reported.
                        if (item.EncryptedPath == null)
                        {
                            Log.Warn("Removed item with null encrypted path from the db: " + item.InternalName);
                            _db.DeleteItem(connection, item);
                        }
                        else
                        {
                            try
                            {
                                // ItemRelativePath can throw StoreNotFoundException. The item is
                                // then deleted through the cursor's connection rather than
                                // reported.
                                changes.Enqueue(new FileSystemEventArgs(WatcherChangeTypes.Deleted, _rootFolder.FullName, ItemRelativePath(item)));
                            }
                            catch (Bravaza.Model.Exceptions.StoreNotFoundException)
                            {
                                Log.Warn("Removed item with unknown store from the db: " + Path.Combine(item.Path, item.InternalName));
                                _db.DeleteItem(itemCursor.Connection, item);
                            }
                        }
                    }
                    items = DB.GetItems(itemCursor, syncId);
                }
                // The rows removed above are kept only once committed.
                DB.CommitTransaction(connection);
            }
            finally
            {
                DB.EndGetItems(itemCursor);
                DB.EndConnection(connection);
            }

            // Logging only; the queue is not changed.
            foreach (var ch in changes)
            {
                if (ch.ChangeType == WatcherChangeTypes.Renamed)
                {
                    Log.DebugFormat("Found rename change at startup: {0} --> {1}", ((RenamedEventArgs)ch).OldFullPath, ch.FullPath);
                }
                else
                {
                    Log.DebugFormat("Found change at startup: {0}, {1}", ch.FullPath, ch.ChangeType);
                }
            }

            return changes.ToArray();
        }

        /// <summary>
        /// Checks if the given item is newer than the last run
        /// </summary>
        /// <param name="item">The item to check for changes</param>
        /// <param name="lastRun">The timestamp for the last sync up, or last change between items in this store and the client</param>
        protected bool IsChanged(FileSystemInfo item, DateTime lastRun)
        {
            // True if either UTC timestamp is strictly later than lastRun. DateTime comparison
            // ignores Kind, so lastRun should be given in UTC.
            return item.CreationTimeUtc > lastRun || item.LastWriteTimeUtc > lastRun;
        }

        /// <summary>
        /// Checks whether an item is one that is to be ignored in the list of changes
        /// </summary>
        public abstract bool Ignored(FileSystemInfo item);
        protected abstract string ItemRelativePath(IFilesystemObject item);
        protected abstract void CheckItem(FileSystemInfo item, ConcurrentQueue<FileSystemEventArgs> changes, BravazaGuid syncId);
    }
}

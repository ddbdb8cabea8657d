using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Providers;
using log4net;

namespace Bravaza.Model.Filesystem
{
    public class EncryptedFilesystem : WatchedFilesystem
    {
        private const int MoveWaitTimeout = 4000;
		private const int KickOutCheckWait = 5000;
		private const int DeleteSpecialFileTimeout = 3000;

        private static readonly ConcurrentDictionary<BravazaGuid, AutoResetEvent> DeleteWaits = new ConcurrentDictionary<BravazaGuid, AutoResetEvent>();
		private static readonly ConcurrentDictionary<string, AutoResetEvent> SpecialDeleteWaits = new ConcurrentDictionary<string, AutoResetEvent>();

        private static ILog logger;
        private readonly IFileCryptFactory _fileCryptFactory;

        #region Constructors

        public EncryptedFilesystem(DirectoryInfo rootFolder, ILocalDB db, IQueue queue, IShareFactory shareFactory, IFileCryptFactory fileCryptFactory) : 
            base(rootFolder, db, queue, true, shareFactory, fileCryptFactory)
        {
            _fileCryptFactory = fileCryptFactory;
        }

        #endregion

        private static ILog Log
        {
            get
            {
                return logger ?? (logger = LogManager.GetLogger(typeof(EncryptedFilesystem)));
            }
        }

		
        #region Overrides

		/// <summary>
		/// The central method that skims files in the filesystem and relates them together. Should be able to handle all filesystem events
		/// </summary>
		/// <param name="e">Event with path, etc.</param>
		/// <returns>A filesystem object lightly encapsulating a file or folder</returns>
        protected override IFilesystemObject LookUpItem(FileSystemEventArgs e)
        {
            // The event path is cut to a root-relative path by dropping the root prefix and its
            // separator, e.g. root "C:\S" and "C:\S\a\b" give "a\b"; this assumes every event path
            // lies under RootFolder.
            if (DB.IsInTransaction(e.FullPath.Remove(0, RootFolder.FullName.Length + 1)))
                throw new ItemInTransactionException();

            // Share marker, desktop.ini and .dropbox files never map to a database item, so null
            // is returned before any connection is opened.
            if (e.Name.EndsWith(".shared.bravaza", StringComparison.OrdinalIgnoreCase))
                return null;

            if(e.Name.EndsWith("desktop.ini", StringComparison.OrdinalIgnoreCase))
                return null;

			if (e.Name.EndsWith(".dropbox", StringComparison.OrdinalIgnoreCase))
				return null;

			DBConnection connection = null;
			try {
				if (!DB.CreateConnection(out connection))
					throw new UnableToCreateConnectionException();

				IFilesystemObject knownItem;

				//trying to get item from database
				if (Path.GetFileName(e.Name).Equals(".bravaza", StringComparison.OrdinalIgnoreCase)) {
					knownItem = DB.GetItemByEncryptedPath(connection, Path.GetDirectoryName(e.Name));
				}
				else {
					knownItem = DB.GetItemByEncryptedPath(connection, e.Name);
				}
				
				//if item is not known but in the process of being created, try to find the decrypted item and see if we 
				//can get it in the database that way
				if (e.ChangeType != WatcherChangeTypes.Deleted && knownItem == null)
				{
					var decrypted = DecryptDescriptor(connection, e.FullPath);
					if (decrypted != null)
					{
						knownItem = DB.GetItem(connection, decrypted.Guid);
					}
				}

				if (knownItem != null)
					Log.DebugFormat("Found encrypted item {0} in database", Path.Combine(knownItem.Path, knownItem.InternalName));
				else
					Log.DebugFormat("Did NOT find encrypted item {0} in database", e.FullPath);

				return knownItem;
			}
			finally {
				// EndConnection runs on every path, including when CreateConnection fails and
				// connection is still null.
				DB.EndConnection(connection);
			}
        }

		/// <summary>
		/// Handle an event
		/// </summary>
		/// <param name="knownItem">The item causing the event if any</param>
		/// <param name="e">filesystem event</param>
        protected override void HandleEvent(IFilesystemObject knownItem, FileSystemEventArgs e)
        {
		    if (e.Name.EndsWith("desktop.ini", StringComparison.OrdinalIgnoreCase))
		    {
                //ignore desktop.ini file altogether
		        Queue.Put(null, e);
		        return;
		    }

		    if (e.Name.EndsWith(".shared.bravaza", StringComparison.OrdinalIgnoreCase) || e.Name.EndsWith(".dropbox", StringComparison.OrdinalIgnoreCase))
            {
                if(e.Name.EndsWith(".shared.bravaza", StringComparison.OrdinalIgnoreCase) && File.Exists(e.FullPath))
                {
                    //reload store in case contentPath has changed
                    var storeInfo = File.ReadAllLines(e.FullPath);
                    // The first line of the marker file is read as "<store guid> <version>"; a
                    // line without a space is skipped, so no store is reloaded.
                    if (storeInfo.Length > 0 && storeInfo[0].Contains(' '))
                    {
                        var storeGuid = new BravazaGuid(storeInfo[0].Split(' ')[0]);
                        Log.DebugFormat(".shared.bravaza has changed. Reload the store in case the content path has changed");
                        try
                        {
                            // The cached store is read before the forced reload, so the old
                            // content path is kept to compare with the new one.
                            var oldStore = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeGuid);
                            var oldContentPath = oldStore.ContentPath;
                            var newStore = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeGuid, true);
                            Log.DebugFormat("Found contentPath {0} in store", newStore.ContentPath);
                            if (!oldContentPath.Equals(newStore.ContentPath) && newStore.ContentPath != null)
                            {
                                var oldPath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, oldContentPath);
                                var newPath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, newStore.ContentPath);
                                Log.DebugFormat("Trying to move shared folder from {0} to {1}", oldPath, newPath);
                                var oldDirectory = new DirectoryInfo(oldPath);
                                // The old content folder is moved only if it still exists, so a
                                // folder that another path has already moved is not moved again.
                                if (oldDirectory.Exists)
                                {
                                    oldDirectory.MoveTo(newPath);
                                }
                            }
                        }
                        catch (StoreNotFoundException)
                        {
                            Log.DebugFormat("Store no longer exists: {0}", storeGuid);
                        }
                    }
                }

                if (e.ChangeType == WatcherChangeTypes.Deleted)
		        {
                    // A marker delete may be half of a move, so it is judged on a worker thread
                    // after a wait, which keeps the event thread from blocking; a fault in that
                    // task is logged by the continuation.
                    Task.Factory.StartNew(() => HandleSpecialFileDeletion(e))
                        .ContinueWith(task => Log.Error("Error when handling the deletion of " + e.FullPath, task.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
		        }
		        else
		        {
		            // A create or change on a marker path that still has a pending delete wait
		            // means the file came back.
		            AutoResetEvent specialDeleteWait;
		            if(SpecialDeleteWaits.TryGetValue(e.FullPath, out specialDeleteWait))
		            {
		                specialDeleteWait.Set();
		            }
		        }
            }
            else
            {
			    DBConnection connection = null;
			    try
			    {
                    if (!DB.CreateConnection(out connection))
                        throw new UnableToCreateConnectionException();
                    // A create for an item whose delete is still waiting in ReceiveCreateEvent is
                    // treated as the second half of a move or rename.
                    AutoResetEvent deleteWait;
                    if (e.ChangeType == WatcherChangeTypes.Created && knownItem != null && DeleteWaits.TryGetValue(knownItem.Guid, out deleteWait))
                    {
                        // Set releases the pending delete so that it becomes a move rather than a
                        // removal of the item.
                        deleteWait.Set(); // Deal with DELETE, if this is part of a MOVE or RENAME operation
                                                           // Get the newly created, non-temporary version of the object
                        IFilesystemObject createdItem = DecryptDescriptor(connection, e.FullPath);
                        if (createdItem == null)
                        {
                            // The encrypted item was removed, before a create event was received. 
                            // We need to do a delete event, instead of a create event - otherwise this item will
                            // linger around, undeleted in the database. Downloadworker will restore this item, if it is
                            // still present in the store. 
                            Log.DebugFormat("The encrypted item causing a {0} event is gone: Do a delete event on {1} instead", e.ChangeType, knownItem.FullRelativePath);
                            Queue.Put(knownItem, new FileSystemEventArgs(WatcherChangeTypes.Deleted, RootFolder.FullName, knownItem.FullRelativePath));
                        }
                        else
                        {
                            // knownItem is never null here because the enclosing condition already
                            // requires it.
                            if (knownItem != null && !createdItem.StoreGuid.Equals(knownItem.StoreGuid))
                            {
                                Log.DebugFormat("The item's store guid has changed. Reload the store in case the content path has changed");
                                var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(createdItem.StoreGuid, true);
                                Log.DebugFormat("Got store with contentPath {0}", store.ContentPath);
                            }
                            // Make a rename event out of this, where the new name comes from the creation of the new version
                            Queue.Put(createdItem, new RenamedEventArgs(WatcherChangeTypes.Renamed, RootFolder.FullName, Path.Combine(createdItem.EncryptedPath, createdItem.EncryptedName), Path.Combine(knownItem.EncryptedPath, knownItem.EncryptedName)));
                        }
                    }
                    else
                    {
                        // For a delete the stored item is used as it is, because the encrypted
                        // file is gone and cannot be decrypted.
                        IFilesystemObject decrypted = e.ChangeType == WatcherChangeTypes.Deleted
                            ? knownItem
                            : DecryptDescriptor(connection, e.FullPath);
                        // A null result with no known item is dropped without queueing anything,
                        // because there is nothing in the database to remove.
                        if (decrypted == null)
                        {
                            if (knownItem != null)
                            {
                                // The encrypted item was removed, before an event was received. 
                                // We need to do a delete event, instead of a create event - otherwise this item will
                                // linger around, undeleted in the database. Downloadworker will restore this item, if it is
                                // still present in the store. 
                                Log.DebugFormat("The encrypted item causing a {0} event is gone: Do a delete event on {1} instead", e.ChangeType, knownItem.FullRelativePath);
                                Queue.Put(knownItem, new FileSystemEventArgs(WatcherChangeTypes.Deleted, RootFolder.FullName, knownItem.FullRelativePath));
                            }
                        }
                        else
                        {
                            // When the decrypted store guid differs from the stored one, the store
                            // is reloaded so that its content path is current before the event is
                            // queued.
                            if(knownItem != null && !decrypted.StoreGuid.Equals(knownItem.StoreGuid))
                            {
                                Log.DebugFormat("The item's store guid has changed. Reload the store in case the content path has changed");
                                var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(decrypted.StoreGuid, true);
                                Log.DebugFormat("Got store with contentPath {0}", store.ContentPath);
                            }
                            Queue.Put(decrypted, e);
                        }
                    }
			    }
			    finally
			    {
			        DB.EndConnection(connection);
			    }
            }
        }

        /// <summary>
        /// This blocks the caller for up to MoveWaitTimeout (4000 ms). It returns true if a
        /// matching create signals in that time, so the delete is handled as a move, and false
        /// otherwise. The entry is removed on both paths so later events do not find a stale
        /// handle.
        /// </summary>
        protected override bool ReceiveCreateEvent(IFilesystemObject item)
        {
            var waitHandle = new AutoResetEvent(false);
            // The indexer overwrites any earlier handle for the same guid, so a second wait on one
            // item leaves the first unable to be signalled.
            DeleteWaits[item.Guid] = waitHandle;
            if (waitHandle.WaitOne(MoveWaitTimeout))
            {
                Log.DebugFormat("Delete wait was signalled. Do a MOVE instead of a DELETE");
                AutoResetEvent temp;
                DeleteWaits.TryRemove(item.Guid, out temp);
                return true;
            }
            
            AutoResetEvent temp2;
            DeleteWaits.TryRemove(item.Guid, out temp2);
            Log.DebugFormat("DELETE event was not aborted - continuing with DELETE");
            return false;
        }

        protected override void OnStarting(JobStartingEventArgs args)
        {
            args.IsIndeterminate = true;
            args.OperationDescription = "Downloading and decrypting files";
            base.OnStarting(args);
        }

		#endregion

		#region Utility methods

		private void HandleSpecialFileDeletion(FileSystemEventArgs args)
		{
			//When one device deletes this file (renaming it to .bravaza_deleted), other devices were kicked out of the store. We don't want that, so therefore we must wait a few seconds to see if the file will be modified instead (or how to call it)
			//This also makes it possible to move the shared folder on another device
			//Preferably the client that won't receive this message, wins (at least the device that didn't receive the message will be kicked out of the store and no file will be deleted)
			SpecialDeleteWaits[args.FullPath] = new AutoResetEvent(false);
			AutoResetEvent temp;
			// The marker file is held for DeleteSpecialFileTimeout (3000 ms); a create or change
			// on the same path in that time ends the wait.
			if (SpecialDeleteWaits[args.FullPath].WaitOne(DeleteSpecialFileTimeout))
			{
				SpecialDeleteWaits.TryRemove(args.FullPath, out temp);
				// Only a create or change at the waited path ends the wait, so the file was restored
				// in place and no rename is queued.
				Log.DebugFormat("Metadatafile wasn't deleted after all. It was moved to {0}", args.FullPath);
			}
			else
			{
				SpecialDeleteWaits.TryRemove(args.FullPath, out temp);
				//if the shared file was only moved, there might soon be created or modified events in the recent directory, 
				//because the recent folder already exists in the new directory (timestamp will be updated).
				if (File.Exists(args.FullPath))
				{
					Log.DebugFormat("{0} is still there! Abort operation!", args.FullPath);
					return;
				}
				
				//The store has been deleted (there is no shared file by that name), so we need to delete the folders in the database
				//However - if the store still exists, someone else than the store owner has deleted the .dropbox or .shared.bravaza file, and we shouldn't remove the folder but update/restore the shared
				//file instead (the user may remove folders from within a shared folder)
				DBConnection connection = null;
				try 
				{
					// This connection is opened with a transaction, and the store deletion below
					// is committed only when a folder was found.
					if (!DB.CreateConnection(out connection, true))
						throw new UnableToCreateConnectionException();

					// If the server still reports the store, the marker is rewritten and the share
					// is not dropped.
					if(StoreIsAvailable(connection, args.FullPath))
					{
						Log.Warn(args.FullPath + " is deleted, but store is still marked as available!");
						return;
					}
					
					Log.InfoFormat("Share metadata {0} deleted --> Trying to remove corresponding share", args.FullPath);
					var folder = DB.GetItemByEncryptedPath(connection, Path.GetDirectoryName(args.Name)) as IFolder;
					if (folder != null)
					{
						// Only the device that claims the store guid moves the content; every
						// device still deletes the store locally.
						if (ClaimMoveOperation(folder.StoreGuid.ToString()))
						{
							// The move starts once after KickOutCheckWait (5000 ms), with period
							// -1 meaning no repeat; its own callback holds the timer, so it is not
							// collected before it fires, and disposes it then.
							Timer moveTimer = null;
							moveTimer = new Timer(state => { moveTimer.Dispose(); MoveToOwnStore(state); }, folder, KickOutCheckWait, -1);
						}
						else
						{
							Log.DebugFormat("Waiting for other device with id to fix the problem with deleted .dropbox or .shared.bravaza file");
						}
						if (!DB.DeleteStore(connection, folder.StoreGuid, true))
							throw new UnabletoDeleteStoreException();
						DB.CommitTransaction(connection);
					}
				}
				finally 
				{
					DB.EndConnection(connection);
				}
			}
		}

		private void MoveToOwnStore(object state)
		{
			ShareFactory.MoveContentsToOwnStore(state as IFolder);
		}

		/// <summary>
		/// This returns false when another device already holds the property or when the service
		/// call fails. Get and set are separate calls, so two devices can both claim the move.
		/// </summary>
		private bool ClaimMoveOperation(string parentStoreGuid)
		{
			try
			{
				var parentStoreDeviceId = BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.GetUserProperty(parentStoreGuid, null);
				if (parentStoreDeviceId != null)
					return false;
				BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.SetUserProperty(parentStoreGuid, BravazaAppContextFactory.AppContext.DeviceId);
				Log.Debug(".dropbox or .shared.bravaza file was deleted; takes responsibility to change store id for items in missing store");
				return true;
			}
			catch (Exceptions.FaultException ex)
			{
				Log.DebugFormat("FaultException when trying to get or set userProperty: {0}", ex.Message);
			}
			catch (CommunicationException ex)
			{
				Log.DebugFormat("CommunicationException when trying to get or set userProperty: {0}", ex.Message);
			}
			return false;
		}

		private bool StoreIsAvailable(DBConnection connection, string fullPath)
		{
			IFilesystemObject folder = DB.GetItemByEncryptedPath(connection, Path.GetDirectoryName(fullPath).Remove(0, RootFolder.FullName.Length + 1));
			bool availability = false;
			// A store that exists on the server counts as available whether or not it is owned.
			// Only stores that are not owned get their marker rewritten, as "<guid> <version>".
			if (folder != null)
			{
				var store = Store.CreateFromWSStore(StoreProvider.Instance.GetStore(folder.StoreGuid));
				if (store != null)
				{
					if (store.IsMine)
					{
						Log.Debug("Don't restore .shared.bravaza on my own store - handled by other device");
					}
					else
					{
						Log.DebugFormat("Store {0} is still available, restoring/updating .shared.bravaza file!", folder.StoreGuid);
						//when .shared.bravaza is moved, both GetWatchedDirectories and EncryptedFileSystem uses the moved file (which is what we want)!
						File.WriteAllText(Path.Combine(Path.GetDirectoryName(fullPath), ".shared.bravaza"), store.StoreGuid + " " + store.Version);
					}
					availability = true;
				}
				else
				{
					Log.DebugFormat("Store for {0} is unavailable!", fullPath);
				}
			}
			return availability;
		}

		/// <summary>
		/// Decrypts a file or folder, creating a corresponding filesystem object
		/// </summary>
		/// <param name="connection">active db connection</param>
		/// <param name="encryptedFullPath">the full path to the encrypted file or folder</param>
		/// <returns>filesystem object corresponding to the encrypted file or folder</returns>
		private IFilesystemObject DecryptDescriptor(DBConnection connection, string encryptedFullPath)
		{
			try
			{
				Log.DebugFormat("DecryptDescriptor({0})", encryptedFullPath);
				if (encryptedFullPath == null)
					throw new ArgumentNullException("encryptedFullPath");

				//Does the descriptor file or directory actually exist?

				if (Path.GetFileName(encryptedFullPath).Equals(".bravaza", StringComparison.OrdinalIgnoreCase))
				{
					//we enable decryption of folder descriptors, even if the path points directly to the file
					encryptedFullPath = Path.GetDirectoryName(encryptedFullPath);
				}

				// A path that has already vanished returns null, and callers treat that as a
				// delete.
				if (!Directory.Exists(encryptedFullPath) && !File.Exists(encryptedFullPath))
					return null;

				IFilesystemObject item;
				IFileCrypt crypt = _fileCryptFactory.CreateFileCrypt(RootFolder);
				bool directory = Directory.Exists(encryptedFullPath);
				string fullPath;
				DateTime creationTime, modifiedTime;
                long contentLength = 0;
				if (directory)
				{
					fullPath = Path.Combine(encryptedFullPath, ".bravaza");
					// A folder without its descriptor file is reported as a missing parent, and
					// the exception is rethrown to the caller.
					if (!File.Exists(fullPath))
						throw new MissingParentException(new DirectoryInfo(encryptedFullPath));
					creationTime = Directory.GetCreationTimeUtc(fullPath);
					modifiedTime = Directory.GetLastWriteTimeUtc(fullPath);
				}
				else
				{
					fullPath = encryptedFullPath;
					creationTime = File.GetCreationTimeUtc(fullPath);
					modifiedTime = File.GetLastWriteTimeUtc(fullPath);
                    contentLength = new FileInfo(fullPath).Length;
				}

				//Attempt to extract metadata & descriptor from the file
				using (FileStream encFile = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) 
				{
					crypt.ExtractMetadataAndDescriptor(encFile);
					
					BravazaGuid store = new BravazaGuid(crypt.GetProperty("store"));
					string parentId = crypt.GetProperty("parent");

					if (directory)
					{
						//Construct folder object
						var realParentPath = Path.GetDirectoryName(Path.GetDirectoryName(fullPath));
						var relativeParentPath = realParentPath.Equals(RootFolder.FullName)
							? String.Empty
							: realParentPath.Remove(0, RootFolder.FullName.Length + 1);
						
						item = new Folder(
							crypt.GetProperty("name"),
                            null,
							Path.GetFileName(Path.GetDirectoryName(fullPath)),								//get physical file name
							relativeParentPath,																//relative path to physical directory
							new BravazaGuid(crypt.GetProperty("guid")),
							parentId == null ? null : new BravazaGuid(parentId),
							store,
                            null,
							DateTime.SpecifyKind(DateTime.Parse(crypt.GetProperty("created")), DateTimeKind.Utc),
							DateTime.SpecifyKind(DateTime.Parse(crypt.GetProperty("modified")), DateTimeKind.Utc),
							creationTime, modifiedTime
							);
					}
					else
					{
						//Construct file object
                        long size;
                        // A missing or unparsable size becomes 0, but a missing contentVersion or
                        // descriptorVersion makes long.Parse throw.
                        if (!long.TryParse(crypt.GetProperty("size"), out size))
                            size = 0;

						var realParentPath = Path.GetDirectoryName(fullPath);
						var relativeParentPath = realParentPath.Equals(RootFolder.FullName)
							? String.Empty
							: realParentPath.Remove(0, RootFolder.FullName.Length + 1);

						item = new FileItem(
							crypt.GetProperty("name"),				//file name
							Path.GetFileName(fullPath),							//physical file name
							new BravazaGuid(crypt.GetProperty("guid")),
							parentId == null ? null : new BravazaGuid(parentId),
							new BravazaGuid(crypt.GetProperty("store")),
                            size,
                            crypt.GetProperty("checksum"),
							null,
							null,
							relativeParentPath,						//relative path to physical file
                            null,
							DateTime.SpecifyKind(DateTime.Parse(crypt.GetProperty("created")), DateTimeKind.Utc),
							DateTime.SpecifyKind(DateTime.Parse(crypt.GetProperty("modified")), DateTimeKind.Utc),
							creationTime, modifiedTime, contentLength
							)
						{ 
							FileVersion = long.Parse(crypt.GetProperty("contentVersion"))
						};
					}
				} //Using...

				item.DescriptorVersion = long.Parse(crypt.GetProperty("descriptorVersion"));

				//Find and set up path
				string encryptedParentPath = Path.GetDirectoryName(encryptedFullPath);

				if (RootFolder.FullName.Equals(encryptedParentPath))
				{
					//This is root folder
					item.Path = String.Empty;
				}
				else
				{
					//Not root folder.
					//Parse bits of the encrypted path until we find a folder we recognize
					string encryptedParentRelativePath = encryptedParentPath.Remove(0, RootFolder.FullName.Length + 1);
					Log.DebugFormat("DecryptDescriptor must find parent to {0}, parent id is {1}", item.InternalName, encryptedParentRelativePath);

				    // The parent is taken from the database by the decrypted parent guid each time
				    // rather than cached, because folders can disappear without an event reaching
				    // this class.
				    var parentFolder = DB.GetItem(connection, item.ParentGuid);
					// Paths can not be cached from the client's perspective, since folders can be removed on the fly
					// This is especially important in situations where the wrong data has been loaded, e.g. due to a crash, since there will not be an event
					// to notify the application about a newly deleted folder

					if (parentFolder == null)
						//We didn't find the parent in the database!
						throw new MissingParentException(new DirectoryInfo(encryptedParentPath));

				    Log.Debug("known parent: " + parentFolder.FullRelativePath);
					item.Path = parentFolder.FullRelativePath;
				    item.ParentGuid = parentFolder.Guid;

                    Log.DebugFormat("Decrypted: {0}, {1}, {2}", item.Path, item.ParentGuid, item.StoreGuid);
				}

				//Both folder and file objects have gotten Path and ParentGuid set
				Log.DebugFormat("Descriptorversion from metadata when decrypted descriptor {0}: {1} ", item.InternalName, item.DescriptorVersion);
				return item;
			}
			catch (MissingParentException)
			{
				throw;
			}
			catch (StoreNotFoundException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn("Exception happened in DecryptDescriptor - rethrown:", ex);
				throw;
			}
		}

		#endregion


	}
}

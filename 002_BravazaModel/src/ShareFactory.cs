using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Sharing;
using Bravaza.Services;
using log4net;

namespace Bravaza.Model
{
    public class ShareFactory : IShareFactory
    {
        private const int InitialShareIconCheckMilliseconds = 60 * 1000;
        private const int IntervalShareIconCheckMilliseconds = 40 * 1000;

        private readonly DirectoryInfo _plainRoot;
        private readonly DirectoryInfo _encryptedRoot;
        private readonly IFileCryptFactory _fileCryptFactory;

        private System.Threading.Timer shareIconChecker;

        private static ILog logger;

        /// <summary>
        /// Constructor for share factory
        /// </summary>
        /// <param name="plainRoot"></param>
        /// <param name="encryptedRoot"></param>
        /// <param name="fileCryptFactory"></param>
        public ShareFactory(DirectoryInfo plainRoot, DirectoryInfo encryptedRoot, IFileCryptFactory fileCryptFactory)
        {
            _plainRoot = plainRoot;
            _encryptedRoot = encryptedRoot;
            _fileCryptFactory = fileCryptFactory;
            // The timer keeps this instance alive and keeps firing for as long as it lives; the
            // state argument is not used by ShareIconCheck.
            shareIconChecker = new System.Threading.Timer(ShareIconCheck, this, InitialShareIconCheckMilliseconds, IntervalShareIconCheckMilliseconds);
        }

        /// <summary>
        /// Fired when updating a share starts
        /// </summary>
        public event JobStartingEventHandler CreateShareStarting;

        /// <summary>
        /// Fired when creating a share fails
        /// </summary>
        public event ExceptionEventHandler CreateShareError;

        /// <summary>
        /// Fired when a share update makes progress
        /// </summary>
        public event ProgressChangedEventHandler CreateShareProgress;

        /// <summary>
        /// Fired when updating a share is completed
        /// </summary>
        public event RunWorkerCompletedEventHandler CreateShareCompleted;

        /// <summary>
        /// The ShareHandler for creating share windows
        /// </summary>
        public IShareHandler ShareHandler { private get; set; }

        /// <summary>
        /// The handle of the share window
        /// </summary>
        public IntPtr? ShareWindowHandle
        {
            get { return ShareHandler.ShareWindowHandle; }
        }

        /// <summary>
        /// Logger for Sharefactory
        /// </summary>
        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(ShareFactory))); }
        }

        /// <summary>
        /// Database connection
        /// </summary>
        private ILocalDB DB { get { return LocalDB.Instance; } }

        /// <summary>
        /// Handles a specific directory info as a share directory and finally adds a custom desktop.ini file to it
        /// </summary>
        /// <param name="sourceFolder">The share when a share already exists but folder share status has to be changed (adding/removing subshares)</param>
        /// <param name="destinationFolder">the new folder for the share</param>
        /// <param name="remove">true if the share should be removed, otherwise false</param>
        public static void HandleDesktopIniFile(DirectoryInfo sourceFolder, DirectoryInfo destinationFolder, bool remove)
        {
            try
            {
                if (remove)
                {
                    RemoveShareIcon(destinationFolder);
                }
                else
                {
                    var filename = Path.Combine(destinationFolder.FullName, "desktop.ini");
                    Log.DebugFormat("Verifying that {0} contains a desktop.ini file", (object)destinationFolder.FullName);
                    // An existing desktop.ini is left untouched, so custom icons are not
                    // overwritten.
                    if(File.Exists(filename)) {return;}
                    if(!destinationFolder.Exists) {destinationFolder.Create();}

                    if (sourceFolder !=null && File.Exists(Path.Combine(sourceFolder.FullName, "desktop.ini")))
                    {
                        Log.Debug("Creating desktop ini file by copying from encrypted area to " + filename);
                        File.Copy(Path.Combine(sourceFolder.FullName, "desktop.ini"), filename, true);
                    }
                    else
                    {
                        Log.Debug("Creating desktop ini file from memory on " + filename);

                        string[] lines = { "[.ShellClassInfo]", "IconFile=" + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dropbox\\bin\\Dropbox.exe"), "IconIndex=-2301", "InfoTip=A securely backed up place to put your important files." };
                        File.WriteAllLines(filename, lines);
                    }
                    var fi = new FileInfo(filename);
                    // The ini file is hidden and marked as a system file, as Explorer expects for
                    // folder customisation files.
                    fi.Attributes |= FileAttributes.Hidden | FileAttributes.System;

                    destinationFolder.Refresh();
                    // The folder needs the ReadOnly attribute for Explorer to read its
                    // desktop.ini; Refresh makes sure the attributes are current before they are
                    // combined.
                    destinationFolder.Attributes |= FileAttributes.ReadOnly;
                    ShareIconVerifier.VerifyShareIcon(destinationFolder);
                }

            }
            catch (Exception ex)
            {
                // Every failure here is only logged, so callers such as the timer check never see
                // an exception.
                Log.Warn("Unable to add/update desktop ini file:", ex);
            }
        }

        /// <summary>
        /// Removes the shareIcon on the specified directory
        /// </summary>
        /// <param name="shareDirectory"></param>
        public static void RemoveShareIcon(DirectoryInfo shareDirectory)
        {
            // Refresh discards cached state so a folder moved or deleted since the DirectoryInfo
            // was made is seen as missing.
            shareDirectory.Refresh();

            //Return if the folder doesn't exist, can be due to it is moved somewhere else
            //There is nothing to do for us then
            if (!shareDirectory.Exists)
            {
                return;
            }

            var fileName = Path.Combine(shareDirectory.FullName, "desktop.ini");

            //If directory doesn't have a desktop.ini file it is not a share directory
            //so everything completes, button is now showing create share
            Log.Debug("Removing " + fileName);
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // Clearing ReadOnly after deleting desktop.ini makes Explorer stop treating the folder
            // as customised.
            if (shareDirectory.Attributes.HasFlag(FileAttributes.ReadOnly))
            {
                shareDirectory.Attributes = (shareDirectory.Attributes & ~FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Updates the .shared.bravaza file for a folder to the version of the folders store.
        /// The version in the .shared.bravaza file will (most likely) be outdated otherwise.
        /// </summary>
        /// <param name="parentFolder">The folder with the .shared.bravaza file</param>
        public void UpdateShareBravazaFile(IFolder parentFolder)
        {
            string encryptedFolderPath = Path.Combine(_encryptedRoot.FullName,
                parentFolder.EncryptedPath, parentFolder.EncryptedName, ".shared.bravaza");

            IStore store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(parentFolder.StoreGuid, false);

            string fileContent = File.ReadAllText(encryptedFolderPath, Encoding.UTF8);
            // The file holds "storeGuid version"; a missing second field throws here and a
            // non-number fails in long.Parse.
            string versionString = fileContent.Split(' ')[1];
            long version = long.Parse(versionString);
            // The store version only ever moves up to the file's version, never down, before being
            // written back.
            if (version > store.Version)
            {
                store.Version = version;
            }
            File.WriteAllText(encryptedFolderPath, store.StoreGuid + " " + store.Version);

            Log.DebugFormat("Updated .shared.bravaza file {0} to version {1}",
                encryptedFolderPath,store.Version);
        }

        /// <summary>
        /// Create or update a share of a specific folder
        /// </summary>
        /// <param name="sharePath">The folder to share</param>
        /// <param name="parentWindow">the window that has invoked this method</param>
        public bool CreateOrUpdateShare(DirectoryInfo sharePath, IntPtr parentWindow)
        {
            if (ShareHandler == null)
            {
                throw new IllegalStateException("Sharehandler is null. Cannot create share");
            }

            // Ordinal comparison avoids culture rules when matching file paths.
            if (sharePath.FullName.StartsWith(_plainRoot.FullName, StringComparison.Ordinal))
            {
                sharePath.FullName.Remove(0, _plainRoot.FullName.Length + 1);
            }

            ShareHandler.InvokeShareWindow(sharePath, parentWindow);

            return true;
        }

        /// <summary>
        /// Initialize a share and shared store with the given information. Also starts the recursive moving of all encrypted items
        /// belonging to the folder at the folder's encrypted path.
        /// </summary>
        /// <param name="oldFolder">the folder to base the new sharefolder on</param>
        /// <param name="newDir">the new directory that will be used as the share root</param>
        /// <param name="sharedStore">the store that the share root and the children will belong to</param>
        public void InitializeShare(IFolder oldFolder, DirectoryInfo newDir, IStore sharedStore)
        {
            Log.Debug("Create Share pending! " + newDir.FullName);
            BravazaGuid opGuid = GuidFactory.CreateNewGuid();

            var rpa = new ReportProgressArgument
            {
                OperationGuid = opGuid
            };

            try
            {
                var startProgress = new ProgressChangedEventArgs(0, rpa);

                //Create metadata file for our new share root
                string metaDataPath = Path.Combine(newDir.FullName, ".shared.bravaza");

                // The share root's metafile is written before children are moved, as "storeGuid
                // version" on one line, which UpdateShareBravazaFile and
                // DoesEncryptedStoreGuidMatch parse by splitting on the space.
                using (var sw = new StreamWriter(File.Create(metaDataPath)))
                {
                    sw.WriteLine(sharedStore.StoreGuid + " " + sharedStore.Version);
                    sw.Flush();
                }

                //Update all the root folder's children with the new storeGuid in another thread
                StartMovingChildren(oldFolder, newDir, sharedStore, rpa);

                Log.DebugFormat("Started moving contents from {0} to {1}", oldFolder.EncryptedName, newDir.Name);
                OnCreateShareProgress(startProgress);

                Log.DebugFormat("OldFolder: {0},{1},{2},{3},{4}", oldFolder.StoreGuid, oldFolder.ParentGuid, oldFolder.Path, oldFolder.DisplayName, oldFolder.FullRelativePath);

                //Don't refresh the treeview, because the user is still interacting somewhere else
                //It would also make the share icon visible before the contents have be filled by the decryptor
                try
                {
                    var decrypted = new DirectoryInfo(Path.Combine(_plainRoot.FullName, oldFolder.FullRelativePath));

                    decrypted.Attributes |= FileAttributes.ReadOnly;
                }
                catch (Exception)
                {
                    //We don't care if this operation fails with the previous share
                }
            }
            catch (Exception e)
            {
                OnCreateShareError(e);
            }
        }

        public void UpdateAllItemsToNewFolder(IFolder sharedFolder, IStore store, ReportProgressArgument rpa, DirectoryInfo newDir)
        {
            // The starting event carries the same operation guid as every later progress and
            // completion event.
            OnCreateShareStarting(new JobStartingEventArgs(rpa.OperationGuid, "Updating share", false, true, true));

            DBConnection connection = null;
            try
            {
                //Get list of all files and folders (with .bravaza) added within the share with connection open longer and after creating share
                if (!DB.CreateConnection(out connection))
                {
                    throw new UnableToCreateConnectionException();
                }

                var encryptedShareRoot = Path.Combine(_encryptedRoot.FullName, sharedFolder.EncryptedPath, sharedFolder.EncryptedName);
                // Items are named with ten characters plus ".bravaza", the same form
                // CreateEmptyShareRootFolder and MoveContentsToOwnStore build from the first ten
                // characters of a guid. A "?" in the pattern also matches no character, so the
                // metafiles ".bravaza" and ".shared.bravaza" are left out by the name length.
                var itemlist = Directory.GetFileSystemEntries(encryptedShareRoot, "??????????.bravaza", SearchOption.AllDirectories)
                    .Where(entry => Path.GetFileNameWithoutExtension(entry).Length == 10).ToList();
                // The whole tree is listed before anything is moved, so the total stays fixed
                // while items are rewritten into the new root.
                rpa.TotalNumberOfFiles = itemlist.Count;

                string oldRoot = Path.Combine(sharedFolder.EncryptedPath, sharedFolder.EncryptedName);

                // The new path is taken relative to the encrypted root by cutting its length plus
                // one for the separator, so newDir must lie strictly under that root or Remove
                // throws or yields a wrong path.
                string newRoot = newDir.FullName.Remove(0, _encryptedRoot.FullName.Length + 1);

                Log.Debug("First, Call UpdateItem on root folder " + encryptedShareRoot);

                // When the new directory sits directly in the encrypted root, the share root gets
                // no parent guid and an empty encrypted path.
                var newParentFolderPath = newDir.Parent.FullName.Equals(_encryptedRoot.FullName)
                                              ? string.Empty
                                              : newDir.Parent.FullName.Remove(0, _encryptedRoot.FullName.Length + 1);

                if (string.IsNullOrEmpty(newParentFolderPath))
                {
                    sharedFolder.ParentGuid = null;
                    sharedFolder.EncryptedPath = string.Empty;
                }
                else
                {
                    var newParentFolder = DB.GetItemByEncryptedPath(connection, newParentFolderPath);
                    sharedFolder.ParentGuid = newParentFolder.Guid;
                    sharedFolder.EncryptedPath = Path.Combine(newParentFolder.EncryptedPath, newParentFolder.EncryptedName);
                }

                sharedFolder.EncryptedName = newDir.Name;

                Log.DebugFormat("Changes encryptedRoot from {0} to {1}", oldRoot, newRoot);
                sharedFolder.DescriptorVersion = sharedFolder.DescriptorVersion + 1;
                Log.DebugFormat("In shareFactory: Updating shared item's ({0}) descriptor version to {1}", sharedFolder.InternalName, sharedFolder.DescriptorVersion);

                // The share root is updated before its children so the root's new encrypted path
                // and store are in place when the children are re-encrypted; each update is tried
                // up to five times, five seconds apart.
                Action updateShareRootFolder = () => UpdateItem(sharedFolder, store, oldRoot, newRoot);
                updateShareRootFolder.TryUpToNTimes(5, 5000);

                //Go though all files (not metafiles), update item and update progress bar as well
                foreach (string s in itemlist)
                {
                    IFilesystemObject item;
                    if (Path.GetFileName(s) != null && Path.GetFileNameWithoutExtension(s).Length == 10)
                    {
                        item = DB.GetItemByEncryptedPath(connection, s.Remove(0, _encryptedRoot.FullName.Length + 1));
                        Log.DebugFormat("Calls UpdateItem for {0}, substitute {1} with {2}", s, oldRoot, newRoot);

                        Action updateItem = () => UpdateItem(item, store, oldRoot, newRoot);
                        updateItem.TryUpToNTimes(5, 5000);

                        rpa.FileNumber += 1;
                        // Multiplying by 100 before dividing keeps integer precision, e.g. 3 of 8
                        // items gives 300 / 8 = 37 percent. The list is never empty here when this
                        // runs, because an item was just counted.
                        OnCreateShareProgress(new ProgressChangedEventArgs((int)(100 * rpa.FileNumber / rpa.TotalNumberOfFiles), rpa));
                    }
                }

                //Close connection and open a new to make this more atomic
                DB.EndConnection(connection);

                if (!DB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }

                //At last, update stuff about the share
                DB.UpdateItem(connection, sharedFolder);
                // The store is marked valid only after every item has been moved into it.
                store.Valid = true;

                if (!DB.AddOrUpdateStore(connection, store))
                {
                    throw new UnableToUpdateStoreException();
                }

                try
                {
                    // The old encrypted folder is deleted only when the share actually moved to a
                    // different path; an IOException from the delete is only logged, and the
                    // commit below keeps the moved items' share root and store either way.
                    if (!oldRoot.Equals(newDir.FullName.Remove(0, _encryptedRoot.FullName.Length + 1)))
                    {
                        Action deleteOldDir = () => DeleteOldDir(encryptedShareRoot);
                        deleteOldDir.TryUpToNTimes(3, 1000);
                    }
                }
                catch (IOException ioe)
                {
                    Log.Warn("Could not delete old encrypted folder " + encryptedShareRoot, ioe);
                }
                DB.CommitTransaction(connection);
            }
            catch (DirectoryNotFoundException)
            {
                Log.Info("Directory not found when moving folder to new location. Probably already taken care of on another device");
                // The listing connection has no transaction, so the update gets one of its own.
                DB.EndConnection(connection);
                if (!DB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }
                DB.UpdateItem(connection, sharedFolder);
                DB.CommitTransaction(connection);
            }
            catch (Exception e)
            {
                Log.Error("Exception not handled in UpdateAllItemsToNewFolder", e);
                throw;
            }
            finally
            {
                DB.EndConnection(connection);
                // Completion is always reported, also after a failure, so listeners can close the
                // operation started above.
                OnCreateShareComplete(new RunWorkerCompletedEventArgs(rpa, null, false));
            }
        }

        /// <summary>
        /// Moves the specified IFolder to the correct store and moves its contents to the new location
        /// </summary>
        /// <param name="folder"></param>
        public void MoveContentsToOwnStore(IFolder folder)
        {
            //Default to own store
            IStore newStore = BravazaAppContextFactory.AppContext.CurrentUser.OwnStore;

            //Find destination folder based on original store content path
            DirectoryInfo newParent = FindNewDestination(folder);
            Log.DebugFormat("Moving folder {0} to store {1} with destination guid {2}", folder.InternalName, newStore.StoreGuid, folder.Guid);

            var rpa = new ReportProgressArgument(new FileOperationProgress())
            {
                OperationGuid = GuidFactory.CreateNewGuid()
            };

            // The folder's new encrypted name is the first ten characters of its guid plus
            // ".bravaza", matching the pattern UpdateAllItemsToNewFolder searches for.
            var newDir = new DirectoryInfo(Path.Combine(newParent.FullName, folder.Guid.ToString().Substring(0, 10) + ".bravaza"));
            if (!newDir.Exists)
            {
                newDir.Create();
            }

            UpdateAllItemsToNewFolder(folder, newStore, rpa, newDir);

            // The plain folder's icon is removed only after all items have moved back, and runs
            // only if the move did not throw.
            RemoveShareIcon(new DirectoryInfo(Path.Combine(_plainRoot.FullName, folder.FullRelativePath)));
        }

        /// <summary>
        /// Creates the directory that will be used as a root for a newly created share. Also adds the guid for the
        /// share as a hash plus an extension to this directory.
        /// </summary>
        /// <param name="newStore">the store that the new share root folder belongs to</param>
        /// <returns>The share root DirectoryInfo</returns>
        public DirectoryInfo CreateEmptyShareRootFolder(IStore newStore)
        {
            // The name is the first ten characters of the store guid plus ".bravaza"; Create does
            // nothing if the folder already exists.
            var dir = new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, newStore.StoreGuid.ToString().Substring(0, 10) + ".bravaza"));
            dir.Create();

            return dir;
        }

        /// <summary>
        /// Creates a .bravaza folder metadata file on the share root folder. Also creates an IFolder that
        /// represents this folder.
        /// </summary>
        /// <param name="newDir">the new DirectoryInfo that is the folder to add the .bravaza metafile to</param>
        /// <param name="folder">the folder to base the share root folder on</param>
        /// <param name="store">the new store that this root folder will belong to</param>
        /// <returns></returns>
        public IFolder PopulateShareRootWithMetadata(DirectoryInfo newDir, IFolder folder, IStore store)
        {
            var newRootFolder = new Folder(folder.InternalName, folder.Path, newDir.Name, folder.EncryptedPath, folder.Guid, folder.ParentGuid, store.StoreGuid, folder.NativeId, folder.CreatedDateTime, folder.ModifiedDateTime);

            IFileCrypt fc = FileCryptFactory.Instance.CreateFileCrypt(_encryptedRoot);

            // A throwaway file used to write the metadata to. This is necessary since the EncryptFolder doesn't have a way to return a byte[]
            FileInfo tempOutput = new FileInfo(Path.GetTempFileName());
            fc.EncryptFolder(store, folder.InternalName, folder.Path, tempOutput, folder.Guid, folder.ParentGuid,
                folder.DescriptorVersion, folder.CreatedDateTime, folder.ModifiedDateTime);

            // The temporary file only carries the encrypted output, since EncryptFolder writes to
            // a file; it is copied over any existing metafile and then deleted.
            File.Copy(tempOutput.FullName, Path.Combine(newDir.FullName, ".bravaza"), true);
            tempOutput.Delete();
            return newRootFolder;
        }

        /// <summary>
        /// Tries to delete the directory specified with the path.
        /// </summary>
        /// <param name="encryptedShareRoot">The complete path of the directoyr to delete.</param>
        private static void DeleteOldDir(string encryptedShareRoot)
        {
            Log.Info("In the end deletes the old directory " + encryptedShareRoot);
            var dir = new DirectoryInfo(encryptedShareRoot);
            dir.Refresh();
            if (dir.Exists)
            {
                // Resetting the attributes clears ReadOnly on the top folder so the recursive
                // delete is not refused for it.
                dir.Attributes = (FileAttributes.Directory | FileAttributes.Normal);
                dir.Delete(true);
                Log.Info("Successfully deleted " + dir.FullName);
            }
            else
            {
                Log.Debug("Directory to delete is already gone!");
            }
        }

        /// <summary>
        /// Tries to get the path of the shared item based on store path and returns it, otherwise defaults to Bravaza root.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private DirectoryInfo FindNewDestination(IFolder folder)
        {
            DirectoryInfo destination;

            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection))
                {
                    throw new UnableToCreateConnectionException();
                }

                IStore originalStore = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(folder.StoreGuid, false);
                if (originalStore == null)
                {
                    destination = null;
                }
                else
                {
                    string orgStorePath = originalStore.ContentPath;
                    // When the original store has no content path or sits at the top level, the
                    // folder goes back to the encrypted root.
                    if (string.IsNullOrEmpty(orgStorePath) || string.IsNullOrEmpty(Path.GetDirectoryName(orgStorePath)))
                    {
                        destination = _encryptedRoot;
                    }
                    else
                    {
                        IFilesystemObject orgParentFolder = DB.GetItem(connection, Path.GetDirectoryName(orgStorePath));
                        destination = new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, orgParentFolder.EncryptedPath, orgParentFolder.EncryptedName));
                    }
                }
            }
            catch (StoreNotFoundException)
            {
                destination = null;
            }
            finally
            {
                DB.EndConnection(connection);
            }
            // Any failure to find a place, including an unknown store, falls back to the encrypted
            // root.
            if (destination == null)
            {
                Log.Warn("Unable to find destination to moved folder to when share was removed, moving to root");
                destination = _encryptedRoot;
            }
            return destination;
        }

        /// <summary>
        /// Fires the CreateStarting-event with the specified arguments
        /// </summary>
        /// <param name="args"></param>
        private void OnCreateShareStarting(JobStartingEventArgs args)
        {
            JobStartingEventHandler createStarting = CreateShareStarting;
            Log.Debug("OnCreateShareStarting with opGuid " + args.OperationGuid);
            if (createStarting != null)
            {
                createStarting.Invoke(this, args);
            }
        }

        /// <summary>
        /// Fires the CreateProgress-event
        /// </summary>
        /// <param name="args"></param>
        private void OnCreateShareProgress(ProgressChangedEventArgs args)
        {
            ProgressChangedEventHandler createProgress = CreateShareProgress;
            Log.Debug("OnCreateProgress with opGuid " + ((ReportProgressArgument)args.UserState).OperationGuid);
            if (createProgress != null)
            {
                createProgress.Invoke(this, args);
            }
        }

        /// <summary>
        /// Fires the CreateComplete-event
        /// </summary>
        /// <param name="args"></param>
        private void OnCreateShareComplete(RunWorkerCompletedEventArgs args)
        {
            RunWorkerCompletedEventHandler createComplete = CreateShareCompleted;
            Log.Debug("OnCreateComplete with opGuid " + ((ReportProgressArgument)args.Result).OperationGuid);
            if (createComplete != null)
            {
                createComplete.Invoke(this, args);
            }
        }

        /// <summary>
        /// Updates the metadata of the specified IFilesystemObject
        /// If there exists a file with another version with same name it will be deleted, not preserved as an old version.
        /// </summary>
        /// <param name="item">the item to update</param>
        /// <param name="store">the store to change the item to</param>
        /// <param name="oldEncryptedRoot">the old root to find and replace from</param>
        /// <param name="newEncryptedRoot">the new root to find and replace to</param>
        private void UpdateItem(IFilesystemObject item, IStore store, string oldEncryptedRoot, string newEncryptedRoot)
        {
            // This path must be taken before EncryptedPath is changed below, since it is the
            // source to re-encrypt from.
            string relativeItemPath = Path.Combine(item.EncryptedPath, item.EncryptedName);
            Log.DebugFormat("Update item {0} to store {1}!", relativeItemPath, store.StoreGuid);

            // Create a new FileCrypt so the one on AppContext isn't modified. Also, we should always encrypt to our own share structure, not
            // the current user's.
            IFileCrypt fc = _fileCryptFactory.CreateFileCrypt(_encryptedRoot);
            // The temporary file is always deleted in the finally block, whether or not encryption
            // succeeds.
            var tempOutput = new FileInfo(Path.GetTempFileName());

            DBConnection connection = null;

            var guid = new BravazaGuid();
            try
            {
                if (!DB.CreateConnection(out connection, true))
                {
                    throw new UnableToCreateConnectionException();
                }

                item.StoreGuid = store.StoreGuid;

                Log.DebugFormat("Changes {0} to {1} in encryptedPath <{2}>", oldEncryptedRoot, newEncryptedRoot, item.EncryptedPath);
                // Replacing the old root prefix with the new one moves the item inside the same
                // subtree, e.g. "a/b/c" with old root "a/b" and new root "x/y" becomes "x/y/c".
                item.EncryptedPath = item.EncryptedPath.ReplaceFirst(oldEncryptedRoot, newEncryptedRoot);
                string newEncryptedFilePath = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
                Log.DebugFormat("***Now updates item {0}/{1} with updated store guid {2} in db!", item.EncryptedPath, item.EncryptedName, item.StoreGuid);
                DB.UpdateItem(connection, item);
                // PendingCommit and FinishedCommit use the item's new relative path and the same
                // guid, and FinishedCommit always runs in the finally block, even when the update
                // fails.
                DB.PendingCommit(Path.Combine(item.EncryptedPath, item.EncryptedName), guid);

                if (item is IFolder)
                {
                    fc.EncryptFolder(store, item.InternalName, item.Path, tempOutput, item.Guid, item.ParentGuid,
                        item.DescriptorVersion, item.CreatedDateTime, item.ModifiedDateTime);

                    if (!Directory.Exists(newEncryptedFilePath))
                    {
                        Directory.CreateDirectory(newEncryptedFilePath);
                    }

                    Log.DebugFormat("After encrypting folder: copying from {0} to {1}", tempOutput.FullName, newEncryptedFilePath);
                    File.Copy(tempOutput.FullName, Path.Combine(newEncryptedFilePath, ".bravaza"), true);
                }
                else
                {
                    // The file is read from its old location, relativeItemPath, captured before
                    // EncryptedPath was rewritten, and written to the new one.
                    fc.EncryptFile(store, item.InternalName, null, new FileInfo(Path.Combine(_encryptedRoot.FullName, relativeItemPath)), tempOutput, item.Guid, item.ParentGuid,
                        Path.GetDirectoryName(item.EncryptedPath), item.FullRelativePath, item.NativeId, item.CreatedDateTime, item.ModifiedDateTime, true);

                    Log.DebugFormat("After encrypting file: copying from {0} ({1} bytes) to {2}", tempOutput.FullName, tempOutput.Length, newEncryptedFilePath);
                    File.Copy(tempOutput.FullName, newEncryptedFilePath, true);
                }

                DB.CommitTransaction(connection);
            }
            finally //In case anything fails finally close the connection
            {
                DB.EndConnection(connection);

                DB.FinishedCommit(Path.Combine(item.EncryptedPath, item.EncryptedName), guid);

                tempOutput.Delete();
            }
        }

        /// <summary>
        /// Runs on a timer thread, first a minute after construction and then every 40 seconds.
        /// Every handled exception is only logged so a failed pass never stops the timer.
        /// </summary>
        private void ShareIconCheck(Object state)
        {
            DBConnection connection = null;
            try
            {
                if (!DB.CreateConnection(out connection))
                {
                    throw new UnableToCreateConnectionException();
                }

                foreach (IStore store in DB.GetCurrentActiveStores(connection))
                {
                    if (store != null)
                    {
                        var cachedContentPath = store.ContentPath;
                        // A store is repaired only if its content path leads to a folder whose
                        // .shared.bravaza names the same store guid, so folders that are no
                        // longer shares keep no icon.
                        if (!string.IsNullOrEmpty(cachedContentPath) && DoesEncryptedStoreGuidMatch(connection, cachedContentPath, store.StoreGuid))
                        {
                            var plaintextPath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, cachedContentPath);
                            var folder = new DirectoryInfo(plaintextPath);

                            //This evaluates will fail if some IO operations are not successful,
                            //region is not found or the directory is not valid.
                            if (folder.Exists)
                            {
                                if (folder.HasDesktopIniFile())
                                {
                                    // Windows only shows a custom folder icon from desktop.ini
                                    // when the folder has the ReadOnly or System attribute.
                                    if (!folder.Attributes.HasFlag(FileAttributes.ReadOnly))
                                    {
                                        Log.InfoFormat("Found shared directory {0} with missing ReadOnly attribute", folder.FullName);
                                        folder.Attributes |= FileAttributes.ReadOnly;
                                    }
                                }
                                else
                                {
                                    Log.InfoFormat("Found shared directory {0} with missing desktop.ini file", folder.FullName);
                                    HandleDesktopIniFile(null, folder, false);
                                }
                            }
                            else
                            {
                                Log.DebugFormat("Found store pointing to a directory {0} which does not exist in the decrypted area", folder.FullName);
                            }
                        }
                    }
                }

            }
            catch (Microsoft.Isam.Esent.EsentException e)
            {
                Log.WarnFormat("Failed to get stores from the local database. Will not evaluate the stores {0}", e.Message);
            }
            catch (IOException e)
            {
                Log.Warn("Failure when doing IO operations when checking share icon and share directory attributes " + e.Message);
            }
            catch (System.Security.SecurityException e)
            {
                Log.Warn("Failed to do IO operations because of security constraints: " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Warn("Failed during IO operations because of unauthorized access. Might be locked: " + e.Message);
            }
            catch (ArgumentException e)
            { // Can be out of range of plaintext path
                Log.Warn("Invalid arguments when checking directories: " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                Log.Warn("ObjectDisposedException when trying to get Share Icon status: " + e.Message);
            }
            finally
            {
                DB.EndConnection(connection);
            }
        }

        private bool DoesEncryptedStoreGuidMatch(DBConnection connection, string relativeDecryptedPath, BravazaGuid cachedStoreGuid)
        {
            IFilesystemObject item = DB.GetItem(connection, relativeDecryptedPath);
            // Only folders can be share roots; any other item, or no item, counts as no match.
            if (!(item is IFolder))
            {
                return false;
            }

            string searchDir = Path.Combine(_encryptedRoot.FullName, item.EncryptedPath, item.EncryptedName);
            var sharedMetafile = new FileInfo(Path.Combine(searchDir, ".shared.bravaza"));
            if (!sharedMetafile.Exists)
            {
                Log.DebugFormat("Found no matching .shared.bravaza in encrypted area {0} for {1}", searchDir, relativeDecryptedPath);
                return false;
            }
            // The metafile holds the store guid and the version separated by a space; the guid is
            // the first field.
            var storeGuid = File.ReadAllText(sharedMetafile.FullName).Split(' ')[0];
            if (string.IsNullOrEmpty(storeGuid))
            {
                return false;
            }
            if (!storeGuid.Equals(cachedStoreGuid.ToString(), StringComparison.Ordinal))
            {
                Log.InfoFormat("StoreGuid {0} in .shared.bravaza and localdb guid {1} does not match", storeGuid, cachedStoreGuid);
                return false;
            }
            return true;
        }

        private void StartMovingChildren(IFolder sourceFolder, DirectoryInfo newDir, IStore sharedStore, ReportProgressArgument rpa)
        {
            Task.Factory.StartNew(() => UpdateAllItemsToNewFolder(sourceFolder, sharedStore, rpa, newDir)).ContinueWith(task =>
            {
                if (task.IsFaulted && task.Exception != null)
                {
                    // Only the first inner exception is reported, since the task runs a single
                    // action.
                    OnCreateShareError(task.Exception.InnerExceptions[0]);
                }
            });
        }

        private void OnCreateShareError(Exception ex)
        {
            ExceptionEventHandler error = CreateShareError;

            if (error != null)
            {
                error(this, new ExceptionArgs(ex));
            }
        }
    }
}

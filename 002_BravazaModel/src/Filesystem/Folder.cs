/*
 * Models a folder with plain and encrypted names, paths and timestamps. A folder counts as a store
 * root when it has no parent and belongs to a store other than the current user's own store. A
 * store root's display name lives on the store's content path, reached through the app context's
 * current user, and other folders use their internal name. SetModified returns an updated copy,
 * and UpdateEncryptedProperties refreshes the encrypted timestamps from the directory on disk.
 */
namespace Bravaza.Model.Filesystem
{
    using System;
    using System.IO;

    using Bravaza.Common;
    using Bravaza.Model.Exceptions;
    using log4net;

    public class Folder : FilesystemObject, IFolder
    {
        private static ILog logger;

        /// <summary>
        /// Leaves both encrypted timestamps at DateTime.MinValue. UpdateEncryptedProperties can
        /// later fill them in from the encrypted directory.
        /// </summary>
        public Folder(
            string name, 
            string path, 
            string encryptedName, 
            string encryptedPath, 
            BravazaGuid guid, 
            BravazaGuid parentGuid, 
            BravazaGuid storeGuid, 
            FileIdentity? nativeId, 
            DateTime created, 
            DateTime modified)
            : this(
                name, 
                path, 
                encryptedName, 
                encryptedPath, 
                guid, 
                parentGuid, 
                storeGuid, 
                nativeId, 
                created, 
                modified, 
                DateTime.MinValue, 
                DateTime.MinValue)
        {
        }

        /// <summary>
        /// Builds a fresh folder descriptor through the base class, then sets the type and both
        /// paths, which the base call does not receive.
        /// </summary>
        public Folder(
            string name, 
            string path, 
            string encryptedName, 
            string encryptedPath, 
            BravazaGuid guid, 
            BravazaGuid parentGuid, 
            BravazaGuid storeGuid, 
            FileIdentity? nativeId, 
            DateTime created, 
            DateTime modified, 
            DateTime encryptedCreated, 
            DateTime encryptedModified)
            : base(
                FolderDescriptor.Create(), 
                name, 
                encryptedName, 
                guid, 
                parentGuid, 
                storeGuid, 
                nativeId, 
                created, 
                modified, 
                encryptedCreated, 
                encryptedModified)
        {
            this.Type = "Folder";
            this.Path = path;
            this.EncryptedPath = encryptedPath;
        }

        public Folder(IDescriptor descriptor)
            : base(descriptor)
        {
            this.Type = "Folder";
        }

        public override string DisplayName
        {
            get
            {
                string displayName;
                // A store root takes its name from the store's content path. If that is still
                // null, the internal name is written to the store and returned instead.
                if (this.IsStoreRoot())
                {
                    displayName = this.StoreRootName;
                    Log.Debug("This is a store root - gets displayName=" + displayName);
                    if (displayName == null)
                    {
                        this.StoreRootName = this.InternalName;
                        displayName = this.InternalName;
                        Log.Debug("Gets displayName=" + displayName + " instead");
                    }
                }
                else
                {
                    displayName = this.InternalName;
                }

                return displayName;
            }

            set
            {
                // For a store root, the full name is stored on the store, joined to this folder's
                // path. For example, path "C:\\Data" and value "Shared" give "C:\\Data\\Shared",
                // while a rooted value replaces the path entirely.
                if (this.IsStoreRoot())
                {
                    Log.Debug("Setting store root name to " + System.IO.Path.Combine(this.Path, value));
                    this.StoreRootName = System.IO.Path.Combine(this.Path, value);
                }

                // The internal name changes for ordinary folders and for store roots the current
                // user owns. Only the file-name part is kept, so "Shared\\Docs" becomes "Docs".
                if (!this.IsStoreRoot() || this.IsCurrentUserOwner)
                {
                    if (!this.IsStoreRoot() && value.Contains("\\"))
                    {
                        Log.Warn("Only store roots can have \\ in their name!");
                    }

                    Log.DebugFormat("Setting internal name to filename part of {0}, path is {1}", System.IO.Path.GetFileName(value), this.Path);

                    this.InternalName = System.IO.Path.GetFileName(value);
                }
            }
        }

        private static ILog Log
        {
            get
            {
                return logger ?? (logger = LogManager.GetLogger(typeof(Folder)));
            }
        }

        private string StoreRootName
        {
            get
            {
                // A folder with no store has no store root name, so the store lookup is skipped.
                if (this.StoreGuid == null)
                {
                    return string.Empty;
                }
                IStore store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(this.StoreGuid, false);
                // An unset content path is initialised from the internal name, so reading this
                // property can write to the store.
                if (store.ContentPath == null)
                {
                    store.ContentPath = this.InternalName;
                }

                return store.ContentPath;
            }

            set
            {
                IStore store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(this.StoreGuid, false);
                // A FaultException from the store is logged as a warning and swallowed, which
                // leaves the old content path in place. Any other failure is logged and rethrown.
                try
                {
                    store.ContentPath = value;
                }
                catch (FaultException fe)
                {
                    Log.WarnFormat("Error when trying to set storeName to {0}: {1}", value, fe.Message);
                }
                catch (Exception e)
                {
                    Log.ErrorFormat("Unknown error when trying to set storeName to {0}: {1}", value, e.Message);
                    throw;
                }
            }
        }

        public override IFilesystemObject SetModified(DateTime modified)
        {
            // This instance is changed as well as the returned copy. The copy gets a new
            // descriptor from the constructor, so DescriptorVersion is carried over explicitly.
            this.ModifiedDateTime = modified;
            return new Folder(
                this.InternalName, this.Path, this.EncryptedName, this.EncryptedPath, this.Guid, this.ParentGuid, this.StoreGuid, this.NativeId, this.CreatedDateTime, this.ModifiedDateTime, this.EncryptedCreated, this.EncryptedModified) { DescriptorVersion = this.DescriptorVersion };
        }

        public override void UpdateEncryptedProperties(DirectoryInfo encryptedRoot)
        {
            string fullPath = System.IO.Path.Combine(encryptedRoot.FullName, this.EncryptedPath, this.EncryptedName);

            DirectoryInfo directory = new DirectoryInfo(fullPath);
            // If the encrypted directory does not exist, the encrypted timestamps keep their
            // previous values.
            if (!directory.Exists)
            {
                return;
            }

            this.EncryptedCreated = directory.CreationTimeUtc;
            this.EncryptedModified = directory.LastWriteTimeUtc;
        }

        /// <summary>
        /// Determines whether this folder is a store root.
        /// </summary>
        /// <returns>
        /// <c>true</c> if folder is store root (and not a user's OwnStore), otherwise <c>false</c>.
        /// </returns>
        public bool IsStoreRoot()
        {
            // The current user's own store is excluded, so its top folder is treated as an
            // ordinary folder. This check needs the app context's current user and own store to be
            // available.
            var returnValue = this.ParentGuid == null && this.StoreGuid != null
                              && !this.StoreGuid.Equals(BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.StoreGuid);

            Log.DebugFormat(
                "{0} IsStoreRoot? ParentGuid={1}, StoreGuid={2} ==> {3}", 
                this.InternalName, 
                this.ParentGuid, 
                this.StoreGuid, 
                returnValue);

            return returnValue;
        }
    }
}

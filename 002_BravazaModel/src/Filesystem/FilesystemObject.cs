namespace Bravaza.Model.Filesystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Bravaza.Common;

    /// <summary>
    /// A file or folder as both trees know it: its plain name and path under the work folder, its
    /// encrypted name and path under the encrypted folder, and the times and versions of both.
    /// </summary>
    public abstract class FilesystemObject : IFilesystemObject
    {
        protected FilesystemObject(
            IDescriptor descriptor,
            string name,
            string encryptedName,
            BravazaGuid guid,
            BravazaGuid parentGuid,
            BravazaGuid storeGuid,
            FileIdentity? nativeId,
            DateTime created,
            DateTime modified,
            DateTime encryptedCreated,
            DateTime encryptedModified)
        {
            this.Descriptor = descriptor;
            this.InternalName = name;
            this.EncryptedName = encryptedName;
            this.Guid = guid;
            this.ParentGuid = parentGuid;
            this.StoreGuid = storeGuid;
            this.NativeId = nativeId;
            this.CreatedDateTime = created;
            this.ModifiedDateTime = modified;
            this.EncryptedCreated = encryptedCreated;
            this.EncryptedModified = encryptedModified;
        }

        /// <summary>
        /// Takes name, guids, path, times and version from the descriptor.
        /// </summary>
        protected FilesystemObject(IDescriptor descriptor)
        {
            this.Descriptor = descriptor;
            this.InternalName = descriptor.Name;
            this.Guid = descriptor.Guid == null ? null : new BravazaGuid(descriptor.Guid);
            this.ParentGuid = descriptor.ParentGuid == null ? null : new BravazaGuid(descriptor.ParentGuid);
            this.Path = descriptor.Path;
            this.CreatedDateTime = descriptor.CreatedDateTime;
            this.ModifiedDateTime = descriptor.ModifiedDateTime;
            this.DescriptorVersion = descriptor.DescriptorVersion;
        }

        protected IDescriptor Descriptor { get; private set; }

        public BravazaGuid Guid { get; private set; }

        public string Type { get; protected set; }

        public string InternalName { get; protected set; }

        public BravazaGuid ParentGuid { get; set; }

        public BravazaGuid StoreGuid { get; set; }

        /// <summary>
        /// The plain path of the folder holding the item, relative to the work folder.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The encrypted path of the folder holding the item, relative to the encrypted folder.
        /// </summary>
        public string EncryptedPath { get; set; }

        public string EncryptedName { get; set; }

        public FileIdentity? NativeId { get; set; }

        public long DescriptorVersion { get; set; }

        public DateTime CreatedDateTime { get; protected set; }

        public DateTime ModifiedDateTime { get; protected set; }

        public DateTime EncryptedCreated { get; protected set; }

        public DateTime EncryptedModified { get; protected set; }

        public byte[] EncryptionKeyUsed
        {
            get { return this.Descriptor == null ? null : this.Descriptor.DecryptedKey; }
        }

        public virtual string DisplayName
        {
            get { return this.InternalName; }
            set { this.InternalName = value; }
        }

        /// <summary>
        /// Path and DisplayName together; a store root's DisplayName is already a whole path.
        /// </summary>
        public string FullRelativePath
        {
            get { return System.IO.Path.Combine(this.Path ?? string.Empty, this.DisplayName); }
        }

        public bool IsCurrentUserOwner
        {
            get { return BravazaAppContextFactory.AppContext.CurrentUser.GetStore(this.StoreGuid).IsMine; }
        }

        public abstract IFilesystemObject SetModified(DateTime modified);

        public abstract void UpdateEncryptedProperties(DirectoryInfo encryptedRoot);

        public void UpdateNativeId(FileIdentity? nativeId)
        {
            this.NativeId = nativeId;
        }

        public void Rename(string newName)
        {
            this.DisplayName = newName;
        }

        /// <summary>
        /// Items are deleted by the providers, on disk and in the database, not by themselves.
        /// </summary>
        public void Delete(string groupEventGuid)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the Folder or FileItem of a database row, keyed by column name.
        /// </summary>
        internal static IFilesystemObject FromRow(IDictionary<string, object> row)
        {
            FilesystemObject item;
            var created = (DateTime?)row["created"] ?? DateTime.MinValue;
            var modified = (DateTime?)row["modified"] ?? DateTime.MinValue;
            var encryptedCreated = (DateTime?)row["encryptedcreated"] ?? DateTime.MinValue;
            var encryptedModified = (DateTime?)row["encryptedmodified"] ?? DateTime.MinValue;
            if ("Folder".Equals(row["type"]))
            {
                item = new Folder((string)row["name"], (string)row["path"], (string)row["encryptedname"], (string)row["encryptedpath"],
                                  (BravazaGuid)row["guid"], (BravazaGuid)row["parentguid"], (BravazaGuid)row["storeguid"],
                                  (FileIdentity?)row["nativeid"], created, modified, encryptedCreated, encryptedModified);
            }
            else
            {
                item = new FileItem((string)row["name"], (string)row["encryptedname"], (BravazaGuid)row["guid"], (BravazaGuid)row["parentguid"],
                                    (BravazaGuid)row["storeguid"], (long?)row["size"] ?? 0, (string)row["checksum"], null, (string)row["path"],
                                    (string)row["encryptedpath"], (FileIdentity?)row["nativeid"], created, modified, encryptedCreated,
                                    encryptedModified, (long?)row["encryptedsize"] ?? 0)
                       {
                           FileVersion = (long?)row["fileversion"] ?? 0
                       };
            }
            item.DescriptorVersion = (long?)row["descriptorversion"] ?? 0;
            return item;
        }
    }
}

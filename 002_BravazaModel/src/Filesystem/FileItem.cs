/*
 * Holds one file's plain and encrypted names, paths, times and sizes, plus its checksum and
 * content version, on top of the data shared with folders. SetChecksum and SetSize change this
 * instance and return it, so calls can be chained. SetModified also changes this instance, but
 * returns a new copy. The constructor takes no versions, so any copy has to carry FileVersion and
 * DescriptorVersion over itself. UpdateEncryptedProperties refreshes the encrypted times and
 * length from the file on disk.
 */
namespace Bravaza.Model.Filesystem
{
    using System;
    using System.IO;

    using Bravaza.Common;

    public class FileItem : FilesystemObject, IFileItem
    {
        /// <summary>
        /// The descriptor may be null; a file's header is written by the file crypt.
        /// </summary>
        public FileItem(
            string name,
            string encryptedName,
            BravazaGuid guid,
            BravazaGuid parentGuid,
            BravazaGuid storeGuid,
            long size,
            string checksum,
            IDescriptor descriptor,
            string path,
            string encryptedPath,
            FileIdentity? nativeId,
            DateTime created,
            DateTime modified,
            DateTime encryptedCreated,
            DateTime encryptedModified,
            long encryptedSize)
            : base(descriptor, name, encryptedName, guid, parentGuid, storeGuid, nativeId, created, modified, encryptedCreated, encryptedModified)
        {
            // FromRow builds a Folder only when the type column is "Folder", and a FileItem for
            // any other value.
            this.Type = "File";
            this.Path = path;
            this.EncryptedPath = encryptedPath;
            this.Size = size;
            this.Checksum = checksum;
            this.EncryptedSize = encryptedSize;
        }

        public long Size { get; private set; }

        public long EncryptedSize { get; private set; }

        public string Extension
        {
            // The extension includes its dot and is empty when the name has none, e.g.
            // "report.pdf" gives ".pdf".
            get { return System.IO.Path.GetExtension(this.InternalName); }
        }

        /// <summary>
        /// Not known here: null.
        /// </summary>
        public string MimeType
        {
            get { return null; }
        }

        public string Checksum { get; private set; }

        /// <summary>
        /// The constructor leaves this at 0, so callers set it in an initializer; PlainFilesystem
        /// raises it by one when the content changes.
        /// </summary>
        public long FileVersion { get; set; }

        public IFileItem SetChecksum(string checksum)
        {
            this.Checksum = checksum;
            return this;
        }

        public IFileItem SetSize(long length)
        {
            this.Size = length;
            return this;
        }

        /// <summary>
        /// Sets the date on this instance and returns a copy with the same versions.
        /// </summary>
        public override IFilesystemObject SetModified(DateTime modified)
        {
            this.ModifiedDateTime = modified;
            // Without this initializer the copy would have both versions at 0.
            return new FileItem(this.InternalName, this.EncryptedName, this.Guid, this.ParentGuid, this.StoreGuid, this.Size, this.Checksum, this.Descriptor, this.Path,
                                this.EncryptedPath, this.NativeId, this.CreatedDateTime, this.ModifiedDateTime, this.EncryptedCreated, this.EncryptedModified, this.EncryptedSize)
                   {
                       FileVersion = this.FileVersion, DescriptorVersion = this.DescriptorVersion
                   };
        }

        /// <summary>
        /// Reads the times and length of the encrypted file; keeps the old values when it is missing.
        /// </summary>
        public override void UpdateEncryptedProperties(DirectoryInfo encryptedRoot)
        {
            // The path is built as root, then EncryptedPath, then EncryptedName, e.g. root C:\enc,
            // path "ab\cd" and name "x.bravaza" give C:\enc\ab\cd\x.bravaza.
            var file = new FileInfo(System.IO.Path.Combine(encryptedRoot.FullName, this.EncryptedPath, this.EncryptedName));
            if (!file.Exists)
            {
                return;
            }

            // UTC times, matching the times PlainFilesystem stores for the plain file.
            this.EncryptedCreated = file.CreationTimeUtc;
            this.EncryptedModified = file.LastWriteTimeUtc;
            this.EncryptedSize = file.Length;
        }
    }
}

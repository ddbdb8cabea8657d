using System;
using System.IO;
using Bravaza.Common;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Dates, path and name each have a plain and an Encrypted counterpart, refreshed through
    /// UpdateEncryptedProperties.
    /// </summary>
    public interface IFilesystemObject: IShareable
    {
        DateTime CreatedDateTime { get; }
        DateTime EncryptedCreated { get; }
        DateTime ModifiedDateTime { get; }
        DateTime EncryptedModified { get; }
        BravazaGuid ParentGuid { get; set; }
        /// <summary>
        /// EncryptionKeyUsed, FullRelativePath and IsCurrentUserOwner have no setters.
        /// </summary>
        byte[] EncryptionKeyUsed { get; }
        long DescriptorVersion { get; set; }
        string Path { get; set; }
        string EncryptedPath { get; set; }
        string EncryptedName { get; set; }
        string FullRelativePath { get; }
        bool IsCurrentUserOwner { get; }

        /// <summary>
        /// Native filesystem identity of either a file, folder or nothing if the file or folder is on external media
        /// Externally supplied values will be ignored and taken from the <see cref="IFilesystemObject.Path"/>
        /// </summary>
        FileIdentity? NativeId { get; set; }
        /// <summary>
        /// Gets and sets the StoreGuid (the parent of the root folder). 
        /// If set, -and only set once- will update the necessary references.
        /// </summary>
        BravazaGuid StoreGuid { get; set; }
        /// <summary>
        /// Normal name as displayed to the user. For office documents that have been locked this displays the 
        /// original name as set by the user.
        /// <para>
        /// When empty it defaults to the file name as found in the <see cref="IFilesystemObject.Path"/>
        /// </para>
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Returns IFilesystemObject, so the call can be chained.
        /// </summary>
        IFilesystemObject SetModified(DateTime modified);

        /// <summary>
        /// Set the NativeId without tracking changed events.
        /// </summary>
        /// <param name="nativeId"></param>
        void UpdateNativeId(FileIdentity? nativeId);

        /// <summary>
        /// encryptedRoot is the directory that the Encrypted properties are refreshed against.
        /// </summary>
        void UpdateEncryptedProperties(DirectoryInfo encryptedRoot);
    }
}

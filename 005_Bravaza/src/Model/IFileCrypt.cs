using System;
using System.IO;
using Bravaza.Common;
using Bravaza.Model.Filesystem;

namespace Bravaza.Model
{
    /// <summary>
    /// Reads and writes encrypted items: a header with the item's metadata, encrypted with the key
    /// of the item's store, and for files the encrypted content from the next 1024-byte boundary.
    /// </summary>
    public interface IFileCrypt
    {
        /// <summary>
        /// Reads and decrypts the header at the start of the stream and leaves the stream just
        /// after it. Throws StoreNotFoundException when the store is unknown and
        /// CryptographicException when the keys are not the current user's.
        /// </summary>
        void ExtractMetadataAndDescriptor(Stream encrypted);

        /// <summary>
        /// A value of the last header read or written (store, parent, name, guid, created,
        /// modified, size, checksum, contentVersion, descriptorVersion), or null when it has none.
        /// </summary>
        string GetProperty(string key);

        /// <summary>
        /// Decrypts the content from the stream's position into target.
        /// </summary>
        void DecryptFile(Stream encrypted, FileInfo target);

        /// <summary>
        /// Writes the header of a folder, its .bravaza file, to output.
        /// </summary>
        void EncryptFolder(IStore store, string name, string path, FileInfo output, BravazaGuid guid, BravazaGuid parentGuid,
                           long descriptorVersion, DateTime created, DateTime modified);

        /// <summary>
        /// Writes the encrypted file to output. With sourceIsEncrypted the source is an encrypted
        /// file whose content is decrypted and encrypted again for the store.
        /// </summary>
        void EncryptFile(IStore store, string name, long? contentVersion, FileInfo source, FileInfo output, BravazaGuid guid,
                         BravazaGuid parentGuid, string encryptedPath, string fullRelativePath, FileIdentity? nativeId,
                         DateTime created, DateTime modified, bool sourceIsEncrypted);
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Bravaza.Common;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;

namespace Bravaza.Tests.Database
{
    /// <summary>
    /// A plain item for LocalDB's tests to write; rows are read back as Folder and FileItem.
    /// </summary>
    internal class TestItem : IFilesystemObject
    {
        public TestItem(BravazaGuid guid, BravazaGuid parentGuid, string path, string name, string encryptedPath, string encryptedName)
        {
            Guid = guid;
            ParentGuid = parentGuid;
            Path = path;
            InternalName = name;
            EncryptedPath = encryptedPath;
            EncryptedName = encryptedName;
            Type = "Folder";
        }

        public BravazaGuid Guid { get; private set; }
        public string Type { get; private set; }
        public string InternalName { get; set; }
        public BravazaGuid ParentGuid { get; set; }
        public BravazaGuid StoreGuid { get; set; }
        public string Path { get; set; }
        public string EncryptedPath { get; set; }
        public string EncryptedName { get; set; }
        public string FullRelativePath { get { return System.IO.Path.Combine(Path, InternalName); } }
        public string DisplayName { get; set; }
        public FileIdentity? NativeId { get; set; }
        public long DescriptorVersion { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public DateTime EncryptedCreated { get; set; }
        public DateTime EncryptedModified { get; set; }
        public byte[] EncryptionKeyUsed { get { return null; } }
        public bool IsCurrentUserOwner { get { return true; } }
        public IFilesystemObject SetModified(DateTime modified) { throw new NotSupportedException(); }
        public void UpdateNativeId(FileIdentity? nativeId) { throw new NotSupportedException(); }
        public void UpdateEncryptedProperties(DirectoryInfo encryptedRoot) { throw new NotSupportedException(); }
        public void Rename(string newName) { throw new NotSupportedException(); }
        public void Delete(string groupEventGuid) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// A plain store for LocalDB's tests to write; LocalDB reads stores back as Store.
    /// </summary>
    internal class TestStore : IStore
    {
        public List<KeyPair> KeyPairs { get; set; }
        public IList<byte[]> Secrets { get; set; }
        public Collection<StoreUser> StoreUsers { get { return null; } }
        public StoreType Type { get; set; }
        public long Version { get; set; }
        public string ContentPath { get; set; }
        public bool IsMine { get { return true; } }
        public BravazaGuid OwnerGuid { get; set; }
        public bool Deleted { get; set; }
        public bool Valid { get { return !Deleted; } set { Deleted = !value; } }
        public BravazaGuid StoreGuid { get; set; }
        public IStore Update(HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids, string contentPath) { throw new NotSupportedException(); }
        public bool SetUserProperty(string propertyName, string value) { throw new NotSupportedException(); }
        public string GetUserProperty(string propertyName, Dictionary<string, string> props = null) { throw new NotSupportedException(); }
        public void Delete(bool removeFromServer = false) { throw new NotSupportedException(); }
        public IStore RefreshFromServer() { throw new NotSupportedException(); }
        public bool AddSecrets(string secret, Collection<StoreSecret> secrets) { throw new NotSupportedException(); }
        public Collection<StoreSecret> CreateSecrets(byte[] secretKey) { throw new NotSupportedException(); }
    }
}

using System.Collections.Generic;
using Bravaza.Common;
using Bravaza.Model.Filesystem;

namespace Bravaza.Model.Database
{
    /// <summary>
    /// The local database: one row per synchronised file or folder, the cached stores with their
    /// key pairs and secrets, and the paths the program is writing itself.
    /// </summary>
    public interface ILocalDB
    {
        /// <summary>
        /// Opens a new connection. Returns false when the database cannot be opened. With
        /// withTransaction, nothing is kept unless CommitTransaction is called before
        /// EndConnection.
        /// </summary>
        bool CreateConnection(out DBConnection connection, bool withTransaction = false);

        /// <summary>
        /// Rolls back what was not committed and ends the connection. Null and a connection that
        /// has already ended are ignored.
        /// </summary>
        void EndConnection(DBConnection connection);

        /// <summary>
        /// Commits the connection's transaction. Does nothing on a connection without one.
        /// </summary>
        void CommitTransaction(DBConnection connection);

        /// <summary>
        /// True while a PendingCommit on the relative path has not been finished.
        /// </summary>
        bool IsInTransaction(string relativePath);

        void PendingCommit(string relativePath, BravazaGuid commitGuid);

        /// <summary>
        /// Clears the mark that PendingCommit set with the same guid. A path with no mark, or with
        /// another guid's mark, is left as it is.
        /// </summary>
        void FinishedCommit(string relativePath, BravazaGuid commitGuid);

        /// <summary>
        /// Returns null for a null guid or when no item has the guid.
        /// </summary>
        IFilesystemObject GetItem(DBConnection connection, BravazaGuid guid);

        /// <summary>
        /// Finds an item by its path under the plain root (FullRelativePath), ignoring case.
        /// </summary>
        IFilesystemObject GetItem(DBConnection connection, string fullRelativePath);

        IFilesystemObject GetItem(DBConnection connection, FileIdentity nativeId);

        /// <summary>
        /// Finds an item by EncryptedPath and EncryptedName combined, relative to the encrypted
        /// root.
        /// </summary>
        IFilesystemObject GetItemByEncryptedPath(DBConnection connection, string encryptedRelativePath);

        void AddItem(DBConnection connection, IFilesystemObject item);

        /// <summary>
        /// Writes the row of item.Guid again from the item.
        /// </summary>
        void UpdateItem(DBConnection connection, IFilesystemObject item);

        /// <summary>
        /// Writes the item's row with its new path and name, and moves the plain and encrypted
        /// paths of everything below it along. The old paths are taken from the item's row.
        /// </summary>
        void RenameItem(DBConnection connection, IFilesystemObject item, string path);

        /// <summary>
        /// Deletes the item and everything below it, and returns them with the item first.
        /// </summary>
        IList<IFilesystemObject> DeleteItem(DBConnection connection, IFilesystemObject item);

        /// <summary>
        /// Stamps the item's row with the id of the running scan.
        /// </summary>
        void SetItemExisting(DBConnection connection, BravazaGuid guid, BravazaGuid syncId);

        Cursor StartGetItems(DBConnection connection);

        /// <summary>
        /// Returns the next batch of items that are not stamped with syncId; an empty batch ends
        /// the scan.
        /// </summary>
        IList<IFilesystemObject> GetItems(Cursor cursor, BravazaGuid syncId);

        /// <summary>
        /// Ends the scan. Null is ignored.
        /// </summary>
        void EndGetItems(Cursor cursor);

        /// <summary>
        /// Returns the cached store with its key pairs and secrets, or null when it is not cached.
        /// A store marked deleted comes back with Valid false.
        /// </summary>
        IStore GetStore(DBConnection connection, BravazaGuid storeGuid);

        /// <summary>
        /// Writes the store, and each of its key pairs with the secret of the same index. Returns
        /// false when the database refuses the write.
        /// </summary>
        bool AddOrUpdateStore(DBConnection connection, IStore store);

        /// <summary>
        /// With markDeleted the store's row is kept and marked deleted; otherwise the row and the
        /// store's key pairs are removed. Returns false when the database refuses the write.
        /// </summary>
        bool DeleteStore(DBConnection connection, IStore store, bool markDeleted);

        /// <summary>
        /// As DeleteStore with a store, for the cached store with that guid. A guid that is not
        /// cached leaves nothing to delete and returns true.
        /// </summary>
        bool DeleteStore(DBConnection connection, BravazaGuid storeGuid, bool markDeleted);

        /// <summary>
        /// Returns the cached stores that are not marked deleted.
        /// </summary>
        IEnumerable<IStore> GetCurrentActiveStores(DBConnection connection);
    }
}

/*
 * Exercises the process-wide LocalDB instance against a fresh temp folder for each test: the
 * constructor creates the instance there, and Dispose deletes the folder. Writes go through
 * Commit, which opens a transactional connection, runs the writes, commits and ends the
 * connection. Reads use a connection without a transaction. Folders come from Item, which gives
 * each one an encrypted name with a fixed extension and an encrypted parent path built from its
 * parent. The tests cover surviving a reopen, batched scans that skip items stamped with a sync
 * id, store records, and deleting or renaming a folder together with everything below it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Model.Filesystem;
using Xunit;

namespace Bravaza.Tests.Database
{
    public class LocalDBTests : IDisposable
    {
        /// <summary>
        /// The "N" GUID format makes the folder name unique for each test object.
        /// </summary>
        private readonly DirectoryInfo _dbDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "localdb-" + Guid.NewGuid().ToString("N")));

        public LocalDBTests()
        {
            // Each test re-creates the shared instance, because DB always reads LocalDB.Instance.
            LocalDB.CreateInstance(_dbDir, _dbDir);
        }

        public void Dispose()
        {
            // Deletes recursively, removing whatever the database wrote there.
            _dbDir.Delete(true);
        }

        private static ILocalDB DB
        {
            get { return LocalDB.Instance; }
        }

        private static DBConnection Connect(bool withTransaction)
        {
            DBConnection connection;
            // CreateConnection reports failure by its return value, so the assert stops the test
            // right here.
            Assert.True(DB.CreateConnection(out connection, withTransaction));
            return connection;
        }

        private static void Commit(Action<DBConnection> write)
        {
            var connection = Connect(true);
            // The writes, commit and end run in this order on one connection; a write that throws
            // skips the commit.
            write(connection);
            DB.CommitTransaction(connection);
            DB.EndConnection(connection);
        }

        /// <summary>
        /// A folder as PlainFilesystem builds it for the database, but in no store: Folder asks the
        /// signed-in user about a top folder's store, and these tests sign no one in.
        /// </summary>
        private static Folder Item(string path, string name, Folder parent = null, BravazaGuid guid = null)
        {
            // The encrypted name is name + ".bravaza". The encrypted parent path is "" for a top
            // folder, otherwise the parent's encrypted path combined with its encrypted name. For
            // example, a child of top folder Projects gets "Projects.bravaza". Passing guid lets a
            // new Folder stand for an existing item, as in the rename test.
            return new Folder(name, path, name + ".bravaza", parent == null ? "" : Path.Combine(parent.EncryptedPath, parent.EncryptedName),
                              guid ?? new BravazaGuid(), parent == null ? null : parent.Guid, null, null, DateTime.UtcNow, DateTime.UtcNow);
        }

        [Fact]
        public void CommittedItemIsFoundAfterReopeningAndUncommittedOneIsGone()
        {
            var folder = Item("Work", "Reports");
            Commit(c => DB.AddItem(c, folder));
            var uncommitted = Item("Work", "Drafts");
            var connection = Connect(true);
            // Added on a transactional connection that is ended without a commit.
            DB.AddItem(connection, uncommitted);
            DB.EndConnection(connection);
            // Ending a connection twice, and ending null, must both go through without error.
            DB.EndConnection(connection);
            DB.EndConnection(null);

            // Re-creating the instance on the same folder reopens what was stored there.
            LocalDB.CreateInstance(_dbDir, _dbDir);

            connection = Connect(false);
            Assert.Equal(folder.Guid, DB.GetItem(connection, folder.Guid).Guid);
            // Path lookup ignores case: "work" + "REPORTS" finds the item stored as "Work" and
            // "Reports".
            Assert.Equal(folder.Guid, DB.GetItem(connection, Path.Combine("work", "REPORTS")).Guid);
            // The folder has no parent, so its encrypted path is only its encrypted name.
            Assert.Equal(folder.Guid, DB.GetItemByEncryptedPath(connection, "Reports.bravaza").Guid);
            Assert.Null(DB.GetItem(connection, uncommitted.Guid));
            Assert.Null(DB.GetItem(connection, (BravazaGuid)null));
            DB.EndConnection(connection);
        }

        [Fact]
        public void GetItemsReturnsOnlyItemsNotStampedWithTheSyncIdInBatches()
        {
            // 105 folders are added; the first 3 are stamped with syncId, so the scan should
            // return the other 102.
            var items = Enumerable.Range(0, 105).Select(i => Item("", "f" + i)).ToList();
            var syncId = new BravazaGuid();
            Commit(c =>
            {
                items.ForEach(item => DB.AddItem(c, item));
                items.Take(3).ToList().ForEach(item => DB.SetItemExisting(c, item.Guid, syncId));
            });

            var connection = Connect(true);
            var cursor = DB.StartGetItems(connection);
            var returned = new List<string>();
            var batch = DB.GetItems(cursor, syncId);
            // The scan ends at the first empty batch.
            while (batch.Count > 0)
            {
                returned.AddRange(batch.Select(i => i.Guid.ToString()));
                // The scan goes on while the returned items are deleted in another connection.
                Commit(c => batch.ToList().ForEach(i => DB.DeleteItem(c, i)));
                batch = DB.GetItems(cursor, syncId);
            }
            DB.EndGetItems(cursor);
            // Ending a null scan is accepted.
            DB.EndGetItems(null);
            DB.EndConnection(connection);

            // Compared after sorting, so both a missed item and one returned twice fail the test.
            Assert.Equal(items.Skip(3).Select(i => i.Guid.ToString()).OrderBy(g => g), returned.OrderBy(g => g));
        }

        [Fact]
        public void StoreRoundTripsWithItsKeyPairsAndSecrets()
        {
            var store = new Store(new BravazaGuid(), 1, false, StoreType.Shared, new BravazaGuid(), "Shared\\Team")
            {
                Version = 3,
                KeyPairs = new List<KeyPair> { new KeyPair("public0", new byte[] { 1, 2 }), new KeyPair("public1", new byte[] { 3 }) },
                Secrets = new List<byte[]> { new byte[] { 9 }, new byte[] { 8, 7 } }
            };
            Commit(c => Assert.True(DB.AddOrUpdateStore(c, store)));

            var connection = Connect(false);
            var cached = DB.GetStore(connection, store.StoreGuid);
            // The version comes back as the long 3L, and a stored store reads back as valid.
            Assert.Equal(new object[] { store.OwnerGuid, StoreType.Shared, "Shared\\Team", 3L, true },
                         new object[] { cached.OwnerGuid, cached.Type, cached.ContentPath, cached.Version, cached.Valid });
            Assert.Equal(new[] { "public0", "public1" }, cached.KeyPairs.Select(k => k.PublicKey));
            // The second pair's private key, { 3 }, comes back byte for byte.
            Assert.Equal(new[] { 3 }, cached.KeyPairs[1].PrivateKey.Select(b => (int)b));
            Assert.Equal(store.Secrets, cached.Secrets);
            Assert.Single(DB.GetCurrentActiveStores(connection));

            // With true, the record stays but is marked invalid and no longer counts as active.
            Assert.True(DB.DeleteStore(connection, store.StoreGuid, true));
            Assert.False(DB.GetStore(connection, store.StoreGuid).Valid);
            Assert.Empty(DB.GetCurrentActiveStores(connection));
            // With false, given the store object this time, the record is removed entirely, so
            // GetStore returns null.
            Assert.True(DB.DeleteStore(connection, store, false));
            Assert.Null(DB.GetStore(connection, store.StoreGuid));
            DB.EndConnection(connection);
        }

        [Fact]
        public void DeleteItemRemovesTheFolderAndEverythingBelowIt()
        {
            var folder = Item("", "Projects");
            var child = Item("Projects", "Plans", folder);
            var grandChild = Item(Path.Combine("Projects", "Plans"), "2026", child);
            // "Projects2" starts with the text "Projects" but is not below it, so it must survive
            // the delete.
            var sibling = Item("", "Projects2");
            Commit(c => new[] { folder, child, grandChild, sibling }.ToList().ForEach(i => DB.AddItem(c, i)));

            IList<IFilesystemObject> deleted = null;
            Commit(c => deleted = DB.DeleteItem(c, folder));

            // The result lists the folder first, then what lies below it, one level at a time.
            Assert.Equal(new[] { folder.Guid, child.Guid, grandChild.Guid }, deleted.Select(i => i.Guid));
            var connection = Connect(false);
            Assert.Null(DB.GetItem(connection, grandChild.Guid));
            Assert.NotNull(DB.GetItem(connection, sibling.Guid));
            DB.EndConnection(connection);
        }

        [Fact]
        public void RenameMovesThePathsOfEverythingBelowTheItem()
        {
            var folder = Item("", "Old");
            var child = Item("Old", "Notes", folder);
            Commit(c => { DB.AddItem(c, folder); DB.AddItem(c, child); });

            // Same guid, new name. RenameItem receives the old name "Old" separately.
            var renamed = Item("", "New", null, folder.Guid);
            Commit(c => DB.RenameItem(c, renamed, "Old"));

            var connection = Connect(false);
            Assert.Equal(child.Guid, DB.GetItem(connection, Path.Combine("New", "Notes")).Guid);
            // Both the plain and the encrypted paths of the child move under the new name.
            Assert.Equal(child.Guid, DB.GetItemByEncryptedPath(connection, Path.Combine("New.bravaza", "Notes.bravaza")).Guid);
            Assert.Null(DB.GetItem(connection, Path.Combine("Old", "Notes")));
            DB.EndConnection(connection);
        }
    }
}

/*
 * Moves a synced work folder the way the options window does and checks that sync continues from
 * the new place. The test writes a file and waits for its encrypted counterpart. It then stops the
 * synchronizer, moves the folder beside itself, and points both the app context and the device at
 * the new folder. After marking that folder read-only, it restarts the device. Afterwards the old
 * folder is gone, the earlier file keeps its text and its encrypted path, and a second written
 * file gets its own encrypted file.
 */
using System.IO;
using Bravaza.Model;
using Bravaza.Model.Filesystem;
using Bravaza.Tests.Services;
using Bravaza.Tests.Sync;
using Bravaza.Tests.Users;
using Xunit;

namespace Bravaza.Tests.Ui
{
    /// <summary>
    /// The options window's work-folder move, with the steps of OptionsWindow.MoveWorkFolder and
    /// of AppBootstrapper's WorkFolderChanging and WorkFolderChanged handlers, which are WPF and
    /// do not load under Mono.
    /// </summary>
    [Collection("AppData")]
    public class WorkFolderMoveTests : TempAppData
    {
        [Fact]
        public void AMovedWorkFolderKeepsItsItemsAndSyncsOnFromItsNewPlace()
        {
            UserTests.Run(() =>
            {
                SyncTests.SignIn();
                var context = BravazaAppContextFactory.AppContext;
                var device = new Device(context.BravazaPath, SyncTests.Dir("encrypted"));
                device.Start();
                device.Write("note.txt", "before the move");
                // The encrypted counterpart must exist before the move, so that its path can be
                // compared with the one seen after the restart.
                Device.Eventually(() => device.EncryptedPath("note.txt") != null);
                var encrypted = device.EncryptedPath("note.txt");
                var oldFolder = device.PlainRoot;

                // Sync is halted before the folder leaves its old path, and the device is fully
                // restarted only after the context points at the new path.
                device.Synchronizer.Stop();
                var newFolder = new DirectoryInfo(Path.Combine(oldFolder.Parent.FullName, "Moved"));
                // The test expects false from this move into a sibling folder named "Moved".
                Assert.False(oldFolder.MoveOrCopyTo(newFolder));
                context.BravazaPath = device.PlainRoot = newFolder;
                // DirectoryInfo caches its state, so it is refreshed after the move to read the
                // moved folder's real attributes before ReadOnly is OR'ed onto them.
                newFolder.Refresh();
                // The restarted device must still sync into a work folder that carries the
                // read-only attribute.
                newFolder.Attributes |= FileAttributes.ReadOnly;
                device.Stop();
                device.Start();

                device.Write("after.txt", "after the move");
                Device.Eventually(() => device.EncryptedPath("after.txt") != null);
                Assert.False(Directory.Exists(oldFolder.FullName));
                Assert.Equal("before the move", device.Read("note.txt"));
                Assert.Equal(encrypted, device.EncryptedPath("note.txt"));
                Assert.True(File.Exists(encrypted));
                // The two files are note.txt and after.txt, so the move did not encrypt note.txt a
                // second time.
                Assert.Equal(2, device.EncryptedRoot.GetFiles().Length);
                device.Stop();
            });
        }
    }
}

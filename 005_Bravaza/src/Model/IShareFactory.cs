/*
 * Callers follow share creation through the four CreateShare events, which pair this code's own
 * start and error delegates with System.ComponentModel's progress and completion delegates, the
 * ones BackgroundWorker raises; ShareHandler can only be assigned through this interface, never
 * read back, and ShareWindowHandle is nullable, so it may hold no handle.
 */
using System;
using System.ComponentModel;
using System.IO;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Sharing;

namespace Bravaza.Model
{
    /// <summary>
    /// Creates shares in the encrypted tree and moves items between stores.
    /// </summary>
    public interface IShareFactory
    {
        event JobStartingEventHandler CreateShareStarting;

        event ExceptionEventHandler CreateShareError;

        event ProgressChangedEventHandler CreateShareProgress;

        event RunWorkerCompletedEventHandler CreateShareCompleted;

        IShareHandler ShareHandler { set; }

        IntPtr? ShareWindowHandle { get; }

        void UpdateShareBravazaFile(IFolder parentFolder);

        bool CreateOrUpdateShare(DirectoryInfo sharePath, IntPtr parentWindow);

        void InitializeShare(IFolder oldFolder, DirectoryInfo newDir, IStore sharedStore);

        void UpdateAllItemsToNewFolder(IFolder sharedFolder, IStore store, ReportProgressArgument rpa, DirectoryInfo newDir);

        void MoveContentsToOwnStore(IFolder folder);

        DirectoryInfo CreateEmptyShareRootFolder(IStore newStore);

        IFolder PopulateShareRootWithMetadata(DirectoryInfo newDir, IFolder folder, IStore store);
    }
}

using System;
using System.IO;
using Bravaza.Model;

namespace ZenneRo
{
    /// <summary>
    /// Holds a hidden ".lock" file in the work folder open with no sharing, so no other process can
    /// open it while held.
    /// </summary>
    public static class FolderLock
    {
        public static void Lock()
        {
            try
            {
                // Path is resolved through BravazaPath, not BravazaPathSafe, so the folder is
                // not created here; if it is missing, creating the file fails and is swallowed.
                string lockPath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, ".lock");

                // create a hidden file
                if (!File.Exists(lockPath))
                {
                    File.Create(lockPath).Close();
                    File.SetAttributes(lockPath, FileAttributes.Hidden | FileAttributes.System);
                }

                // If another process holds the file, this open fails with an IOException and the
                // lock is not taken.
                _workFolderLockFile = File.Open(lockPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                // do nothing
            }
            catch (UnauthorizedAccessException)
            {
                // do nothing
            }
        }

        public static void UnLock()
        {
            try
            {
                // The file is deleted only if this process opened it; a lock it never took is left
                // in place.
                if (_workFolderLockFile != null)
                {
                    _workFolderLockFile.Close();

                    string lockPath = Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, ".lock");

                    File.Delete(lockPath);
                }
            }
            catch (IOException)
            { }
            catch (UnauthorizedAccessException)
            { }
        }

        private static FileStream _workFolderLockFile;
    }
}

using System.IO;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Compares a folder tree with the database when watching starts.
    /// </summary>
    public interface IFilesystemScanner
    {
        /// <summary>
        /// The changes made since the last run, as events of the kinds a watcher raises.
        /// </summary>
        FileSystemEventArgs[] Changes();

        /// <summary>
        /// True for files and folders that are never synchronized.
        /// </summary>
        bool Ignored(FileSystemInfo item);
    }
}

using System.IO;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Provider of system specific information about the native filesystem
    /// </summary>
    public interface IFileSystemInformation
    {
        /// <summary>
        /// Get a native id for a file or folder. Note that this has no meaning when the file or folder resides 
        /// on a non-fixed file storage.
        /// </summary>
        /// <param name="file">The file or folder</param>
        /// <returns>The native id, if any, null if no native id was found</returns>
        FileIdentity? GetFileIdentity(FileSystemInfo file);
    }
}

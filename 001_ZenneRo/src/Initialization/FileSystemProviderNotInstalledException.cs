using System;
using Bravaza.Model.CloudProvider;

namespace ZenneRo.Initialization
{
    /// <summary>
    /// This exception is thrown if the local filesystem driver is not installed on the client.
    /// For further information please check <see cref="ILocalFileSystemProvider"/>.
    /// </summary>
    public class FileSystemProviderNotInstalledException : Exception
    {
        #region Constructors

        /// <summary>
        /// Constructs an exception that is thrown if the local filesystem driver is not installed on the client.
        /// </summary>
        /// <param name="fileSystemProvider"> The missing local filesystem driver</param>
        public FileSystemProviderNotInstalledException(ILocalFileSystemProvider fileSystemProvider)
        {
            // Keeps the provider so a handler can tell the user which local filesystem driver is
            // missing.
            FileSystemProvider = fileSystemProvider;
        }

        #endregion

        /// <summary>
        /// The missing local filesystem driver.
        /// </summary>
        public ILocalFileSystemProvider FileSystemProvider { get; set; }
    }
}

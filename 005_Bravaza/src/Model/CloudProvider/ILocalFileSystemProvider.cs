using System.IO;

namespace Bravaza.Model.CloudProvider
{
    /// <summary>
    /// A LocalProvider provides a bridge between a generic application such as Bravaza and the local filesystem part of a specific cloud storage product.
    /// </summary>
    public interface ILocalFileSystemProvider : ICloudProvider
    {
        /// <summary>
        /// Both directories have getters only. The encrypted directory name is set through
        /// SetEncryptedDirectoryName.
        /// </summary>
        DirectoryInfo RootDirectory { get; }
        DirectoryInfo EncryptedDirectory { get; }
        
        /// <summary>
        /// Is the Provider installed and running
        /// IsProviderOnline means? Is the service up and running
        /// </summary>
        bool IsProviderInstalled { get; }

        /// <summary>
        /// Initialize the Provider
        /// Should be called after install or on Startup
        /// </summary>
        void Initialize();

        void SetEncryptedDirectoryName(string directoryName);
        /// <summary>
        /// sender defaults to null, so the method can be called directly as well as attached as an
        /// event handler.
        /// </summary>
        void MoveSharedToMeFolderIntoBravaza(object sender = null);

        /// <summary>
        /// Wait for the cloud provider to complete its asynchronous initialization
        /// </summary>
        bool IsProviderReadyToUse();
    }
}

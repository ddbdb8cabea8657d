using System.IO;

namespace Bravaza.Model.VersionCheck
{
    /// <summary>
    /// Defines the interface for version checks.
    /// </summary>
    public interface IVersionCheck
    {
        /// <summary>
        /// Occurs when [download update started].
        /// </summary>
        event System.EventHandler DownloadUpdateStarted;

        /// <summary>
        /// Occurs when [download update completed].
        /// </summary>
        event System.EventHandler DownloadUpdateCompleted;

        /// <summary>
        /// Gets a value indicating whether [update exists].
        /// </summary>
        /// <value>
        /// <c>true</c> if [update exists]; otherwise, <c>false</c>.
        /// </value>
        bool UpdateExists { get; }

        /// <summary>
        /// Gets the update version information.
        /// </summary>
        /// <value>
        /// The update version information.
        /// </value>
        BravazaVersionInfo UpdateVersionInformation { get; }

        /// <summary>
        /// Downloads the client.
        /// </summary>
        /// <param name="downloadDirectory">The download directory.</param>
        FileInfo DownloadClient(DirectoryInfo downloadDirectory);
    }
}

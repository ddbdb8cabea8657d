using System;
using System.IO;
using System.Linq;
using System.Text;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Properties;
using log4net;

namespace Bravaza.Model.CloudProvider.CloudConnect
{
    /// <summary>
    /// The Dropbox folder on this computer. Dropbox's desktop client names its folder in the
    /// host.db file under the user's application data: the last line is the folder's path, base64
    /// encoded. The encrypted folder is kept inside the Dropbox folder.
    /// </summary>
    public class DropboxProvider : ILocalFileSystemProvider
    {
        private const string DefaultEncryptedDirectoryName = "Bravaza";
        private const string HostDbFileName = "host.db";

        private static readonly ILog Log = LogManager.GetLogger(typeof(DropboxProvider));

        private string _encryptedDirectoryName = DefaultEncryptedDirectoryName;

        /// <summary>
        /// Never raised: the desktop client is installed outside the program.
        /// </summary>
        public event EventHandler Installed;

        /// <summary>
        /// Read from Dropbox's settings on every call, so a moved Dropbox folder is followed. Null
        /// when Dropbox is not installed.
        /// </summary>
        public DirectoryInfo RootDirectory
        {
            get
            {
                var hostDb = HostDbFile;
                if (!hostDb.Exists)
                {
                    return null;
                }

                var lastLine = File.ReadAllLines(hostDb.FullName).Last(line => line.Trim().Length > 0);
                return new DirectoryInfo(Encoding.UTF8.GetString(Convert.FromBase64String(lastLine.Trim())));
            }
        }

        public DirectoryInfo EncryptedDirectory
        {
            get
            {
                var root = RootDirectory;
                return root == null ? null : new DirectoryInfo(Path.Combine(root.FullName, _encryptedDirectoryName));
            }
        }

        public bool IsProviderInstalled
        {
            get { return HostDbFile.Exists; }
        }

        private static FileInfo HostDbFile
        {
            get { return new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Dropbox", HostDbFileName)); }
        }

        /// <summary>
        /// Creates the encrypted folder when missing. Throws when Dropbox's folder cannot be found.
        /// </summary>
        public void Initialize()
        {
            var root = RootDirectory;
            if (root == null || !root.Exists)
            {
                throw new DirectoryNotFoundException(Resources.DropboxMissingDirectoryError);
            }

            var encrypted = EncryptedDirectory;
            if (!encrypted.Exists)
            {
                Log.InfoFormat("Creating the encrypted folder {0}", encrypted.FullName);
                encrypted.Create();
            }
        }

        /// <summary>
        /// The name is one folder name, without any path.
        /// </summary>
        public void SetEncryptedDirectoryName(string directoryName)
        {
            if (string.IsNullOrEmpty(directoryName) || directoryName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException(Resources.DropboxSetEncryptedDirNameInvalidFormat, "directoryName");
            }

            _encryptedDirectoryName = directoryName;
        }

        /// <summary>
        /// A folder is in the cloud once it exists inside the Dropbox folder, which Dropbox syncs.
        /// </summary>
        public bool AssertAvailableInCloud(DirectoryInfo dir)
        {
            var root = RootDirectory;
            dir.Refresh();
            if (root == null || !dir.Exists || !dir.FullName.StartsWith(root.FullName + Path.DirectorySeparatorChar))
            {
                throw new DirectoryNotFoundException(Resources.DropboxMissingDirectoryError);
            }

            return true;
        }

        /// <summary>
        /// Dropbox puts a folder shared with this user at the top of the Dropbox folder; an
        /// encrypted share (one holding the share's metadata file) is moved into the encrypted
        /// folder.
        /// </summary>
        public void MoveSharedToMeFolderIntoBravaza(object sender = null)
        {
            var root = RootDirectory;
            var encrypted = EncryptedDirectory;
            if (root == null || !root.Exists || !encrypted.Exists)
            {
                return;
            }

            foreach (var dir in root.GetDirectories())
            {
                if (File.Exists(Path.Combine(dir.FullName, Filenames.SharedDotBravazaFile)))
                {
                    Log.InfoFormat("Moving the shared folder {0} into {1}", dir.FullName, encrypted.FullName);
                    dir.MoveTo(Path.Combine(encrypted.FullName, dir.Name));
                }
            }
        }

        public bool IsProviderReadyToUse()
        {
            var root = RootDirectory;
            return root != null && root.Exists;
        }
    }
}

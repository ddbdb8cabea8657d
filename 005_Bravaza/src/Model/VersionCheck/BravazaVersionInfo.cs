/*
 * Result of an update check: the current and offered client versions, whether an upgrade is
 * required or an update exists, and two download URIs. The string properties let callers set the
 * new version and the download URL from text. Unparsable input clears the value instead of
 * throwing. The file-name properties take the last path segment of their URI.
 */
using System;

namespace Bravaza.Model.VersionCheck
{
    public class BravazaVersionInfo
    {
        private readonly Version _currentVersion;
        private Version _newVersion;
        private Uri _downloadUrl;
        private readonly Uri newInstallerUri;

        /// <summary>
        /// Constructor for when the version check failed to determine if an update is available.
        /// </summary>
        public BravazaVersionInfo(Version currentVersion, bool updateExists)
        {
            // Leaves NewVersion, DownloadUrl and NewInstallerUri null and IsUpgradeRequired false.
            _currentVersion = currentVersion;
            UpdateExists = updateExists;
        }

        public BravazaVersionInfo(Version newVersion, Version currentVersion, bool upgradeRequired,
                                  bool updateExists, Uri downloadUrl, Uri newInstallerUri)
        {
            _newVersion = newVersion;
            _currentVersion = currentVersion;
            IsUpgradeRequired = upgradeRequired;
            UpdateExists = updateExists;
            _downloadUrl = downloadUrl;
            this.newInstallerUri = newInstallerUri;
        }

        public Version NewVersion
        {
            get { return _newVersion; }
        }

        public string ClientInstallerFileName
        {
            get
            {
                if (DownloadUrl == null)
                    return null;
                var urlSegments = DownloadUrl.Segments;
                // Takes the last path segment: a path /dl/setup.exe splits into /, dl/ and
                // setup.exe, giving setup.exe. Unlike NewInstallerFileName, the segment stays
                // percent-encoded.
                return urlSegments != null ? urlSegments[urlSegments.Length - 1] : null;
            }
        }

        public string NewVersionString
        {
            get { return (NewVersion != null ? NewVersion.ToString() : string.Empty); }
            set
            {
                try
                {
                    // Version needs two to four numeric parts, such as 2.1.0.5. A non-numeric part
                    // such as 2.x throws FormatException, which clears the version.
                    _newVersion = new Version(value);
                }
                catch (FormatException)
                {
                    _newVersion = null;
                }
            }
        }

        public Version CurrentVersion
        {
            get { return _currentVersion; }
        }

        public bool IsUpgradeRequired { get; set; }

        public bool UpdateExists { get; private set; }

        public Uri DownloadUrl
        {
            get { return _downloadUrl; }
        }

        public string DownloadUrlString
        {
            get { return (DownloadUrl != null ? DownloadUrl.ToString() : string.Empty); }
            set
            {
                try
                {
                    // Any failure, such as a relative or malformed string, clears the URL instead
                    // of propagating.
                    _downloadUrl = new Uri(value);
                }
                // ReSharper disable EmptyGeneralCatchClause
                catch (Exception)
                // ReSharper restore EmptyGeneralCatchClause
                {
                    _downloadUrl = null;
                }
            }
        }

        public Uri NewInstallerUri
        {
            get { return newInstallerUri; }
        }

        public string NewInstallerFileName
        {
            get
            {
                if (NewInstallerUri == null)
                    return null;
                var fileNameParts = NewInstallerUri.Segments;
                // Unescapes the last segment, so %20 in the installer name becomes a space.
                return Uri.UnescapeDataString(fileNameParts[fileNameParts.Length - 1]);
            }
        }

        public override string ToString()
        {
            // A null version prints as empty text, and so does a cleared URL through
            // DownloadUrlString.
            return string.Format("New version: {0} - current version: {1} - download URL: {2}",
                                 NewVersion, CurrentVersion, DownloadUrlString);
        }
    }
}

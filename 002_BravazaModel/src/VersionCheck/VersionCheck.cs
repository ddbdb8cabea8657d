/*
 * Reads the newest-version answer from the update address once, on first use, and keeps it as a
 * BravazaVersionInfo. UpdateExists and DownloadClient both read that kept answer, so the address
 * is asked at most once per instance. GetInstance hands out one shared instance, built under a
 * lock from the configured address. DownloadClient raises DownloadUpdateStarted before the
 * transfer and DownloadUpdateCompleted after it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Bravaza.Model.Properties;
using log4net;

namespace Bravaza.Model.VersionCheck
{
    /// <summary>
    /// Asks the update address (appSettings key "updatecheckuri") for the newest client version and
    /// where its installer is. The answer is read once and kept; a failed request counts as no
    /// update.
    /// </summary>
    public class VersionCheck : IVersionCheck
    {
        private const string UpdateCheckUriKey = "updatecheckuri";

        private static readonly ILog Log = LogManager.GetLogger(typeof(VersionCheck));
        private static readonly object InstanceLock = new object();
        /// <summary>
        /// Set once by GetInstance while it holds InstanceLock.
        /// </summary>
        private static IVersionCheck _instance;

        private readonly Uri _updateCheckUri;
        /// <summary>
        /// Stays null until UpdateVersionInformation is first read; after that it is never fetched
        /// again, even when that first request failed.
        /// </summary>
        private BravazaVersionInfo _versionInfo;

        internal VersionCheck(Uri updateCheckUri)
        {
            _updateCheckUri = updateCheckUri;
        }

        public event EventHandler DownloadUpdateStarted;

        public event EventHandler DownloadUpdateCompleted;

        public static IVersionCheck GetInstance()
        {
            lock (InstanceLock)
            {
                // When the appSettings key is missing, new Uri(null) throws ArgumentNullException
                // and nothing is kept, so the next call tries again.
                return _instance ?? (_instance = new VersionCheck(new Uri(ConfigurationManager.AppSettings[UpdateCheckUriKey])));
            }
        }

        public bool UpdateExists
        {
            get { return UpdateVersionInformation.UpdateExists; }
        }

        /// <summary>
        /// The update address answers with the running version appended as "?version=", in the
        /// form &lt;version&gt;&lt;newversion/&gt;&lt;downloadurl/&gt;&lt;upgraderequired/&gt;&lt;/version&gt;.
        /// </summary>
        public BravazaVersionInfo UpdateVersionInformation
        {
            get
            {
                if (_versionInfo == null)
                {
                    var currentVersion = typeof(VersionCheck).Assembly.GetName().Version;
                    try
                    {
                        string answer;
                        using (var client = new WebClient())
                        {
                            answer = client.DownloadString(new Uri(_updateCheckUri, "?version=" + currentVersion));
                        }

                        var root = XElement.Parse(answer);
                        // A missing newversion or downloadurl element casts to null, the
                        // constructor throws, and the catch below turns that into "no update". A
                        // missing upgraderequired counts as false.
                        var newVersion = new Version((string)root.Element("newversion"));
                        var downloadUrl = new Uri((string)root.Element("downloadurl"));
                        _versionInfo = new BravazaVersionInfo(newVersion, currentVersion, (bool?)root.Element("upgraderequired") ?? false,
                                                              newVersion > currentVersion, downloadUrl, downloadUrl);
                    }
                    catch (Exception e)
                    {
                        Log.WarnFormat("Version check against {0} failed: {1}", _updateCheckUri, e.Message);
                        // This "no update" result is kept like a real answer, so a network failure
                        // hides updates until a new instance is made.
                        _versionInfo = new BravazaVersionInfo(currentVersion, false);
                    }
                }

                return _versionInfo;
            }
        }

        /// <summary>
        /// Downloads the new installer into the directory and returns the file.
        /// </summary>
        public FileInfo DownloadClient(DirectoryInfo downloadDirectory)
        {
            // Both checks run before any event is raised, so a refused call never fires the
            // download events.
            if (!downloadDirectory.Exists)
            {
                throw new DirectoryNotFoundException(Resources.VersionCheckDownloadDirMissing);
            }

            if (!UpdateExists)
            {
                throw new InvalidOperationException(Resources.VersionCheckNoNewVersion);
            }

            var installer = new FileInfo(Path.Combine(downloadDirectory.FullName, UpdateVersionInformation.NewInstallerFileName));
            // The handler is copied to a local first, so a listener unsubscribing between the null
            // check and the call cannot cause a NullReferenceException.
            var started = DownloadUpdateStarted;
            if (started != null) started(this, EventArgs.Empty);
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(UpdateVersionInformation.NewInstallerUri, installer.FullName);
                }
            }
            finally
            {
                // Raised in finally, so listeners hear about completion even when the download
                // throws. The exception still reaches the caller.
                var completed = DownloadUpdateCompleted;
                if (completed != null) completed(this, EventArgs.Empty);
            }

            // FileInfo caches the file state from when it was created; Refresh makes Exists and
            // Length describe the downloaded file.
            installer.Refresh();
            return installer;
        }
    }
}

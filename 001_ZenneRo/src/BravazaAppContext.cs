/*
 * Holds the application state that other code reaches through BravazaAppContextFactory.AppContext:
 * the signed-in user, configuration, session values, device id, and the analytics, crypto,
 * user-creation and local file services. Only analytics and the local file provider come through
 * the constructor; everything else is assigned afterwards. The working folder is resolved lazily,
 * first from the current user's registry and then from a default under the user profile. A second
 * accessor also creates that folder on demand. Dispose shuts down the shared user, store and
 * global configuration providers rather than anything held in this object.
 */
using System;
using System.IO;
using System.Resources;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Bravaza.Services.Configuration;
using ZenneRo.Properties;
using log4net;
using Microsoft.Win32;
using Bravaza.Providers;

namespace ZenneRo
{
    public class BravazaAppContext : IBravazaAppContext, IDisposable
    {
        public BravazaAppContext( IAnalyticsClient analytics, ILocalFileSystemProvider localFsProvider )
        {
            Analytics = analytics;
            LocalFsProvider = localFsProvider;
        }

        public IUser CurrentUser
        {
            get; 
            set;
        }

        public IBravazaConfiguration Configuration
        {
            get;
            set;
        }

        public string SessionId
        {
            get; 
            set;
        }

        public long SessionHash
        {
            get;
            set;
        }

        public byte[] SessionKey
        {
            get;
            set;
        }

        public IAnalyticsClient Analytics
        {
            get; 
            private set;
        }

        public ISymmetricCryptService SymmetricCryptService
        {
            get;
            set;
        }

        public IUserFactory UserFactory
        {
            get; 
            set;
        }

        public ILocalFileSystemProvider LocalFsProvider
        {
            get; 
            set;
        }

        /// <summary>
        /// Lazy with double-checked locking: the registry value wins, else the "Bravaza" folder
        /// under the user profile.
        /// </summary>
        public DirectoryInfo BravazaPath
        {
            get
            {
                if (_bravazaPath == null)
                {
                    lock (this)
                    {
                        if (_bravazaPath == null)
                        {
                            // A path already stored in the registry takes priority; the profile
                            // default below is computed only when none is found.
                            _bravazaPath = Registry.CurrentUser.GetBravazaPath();
                            
                            if (_bravazaPath == null)
                            {
                                _bravazaPath = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Bravaza"));

                                // The default is written to the registry only if the folder
                                // already exists, so a missing folder is not recorded, although it
                                // is still cached here.
                                if (Directory.Exists(_bravazaPath.FullName))
                                {
                                    Registry.CurrentUser.SetBravazaPath(_bravazaPath);
                                }
                            }
                        }
                    }
                }

                return _bravazaPath;
            }

            set
            {
                // The cache is cleared instead of storing value, so the next get reads the path
                // back from the registry.
                Registry.CurrentUser.SetBravazaPath(value);
                _bravazaPath = null;
            }
        }

        /// <summary>
        /// Unlike BravazaPath, creates the folder when missing and puts the getting started guide
        /// in it.
        /// </summary>
        public DirectoryInfo BravazaPathSafe
        {
            get
            {
                DirectoryInfo info = BravazaPath;

                if (!info.Exists)
                {
                    lock (this)
                    {
                        // Checking again under the lock stops two callers that both saw a missing
                        // folder from each creating it and writing the guide. Monitor locks are
                        // reentrant, so the lock that BravazaPath takes inside does not block.
                        info = BravazaPath;
                        if (!info.Exists)
                        {
                            info = Directory.CreateDirectory(info.FullName);
                            // If the guide cannot be written, the failure is only logged and the
                            // new folder is still returned.
                            StoreBravazaGettingStartedGuide(Path.Combine(info.FullName, "Getting Started With Bravaza.pdf"));

                            // The setter records the folder in the registry and clears the cache,
                            // so the return below reads it back.
                            BravazaPath = info;
                        }
                    }
                }

                return BravazaPath;
            }
        }

        public string DeviceId
        {
            get; 
            set;
        }

        private ILog Log
        {
            get { return _logger ?? (_logger = LogManager.GetLogger(typeof (BravazaAppContext))); }
        }

        public void Dispose()
        {
            UserProvider.Instance.Close();
            if (StoreProvider.Instance != null) StoreProvider.Instance.Close();
            GlobalConfigProvider.Instance.Dispose();
        }

        private void StoreBravazaGettingStartedGuide(string path)
        {
            byte[] resource = Resources.GettingStartedWithBravaza;

            try
            {
                File.WriteAllBytes(path, resource);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Unable to copy {0} into {1} due to: {2}",
                    nameof(Resources.GettingStartedWithBravaza), path, ex);
            }
        }

        private DirectoryInfo _bravazaPath;
        private ILog _logger;
    }
}

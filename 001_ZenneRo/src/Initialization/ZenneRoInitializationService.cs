/*
 * Supplies the concrete start-up steps for the base initialization service through one shared
 * instance. Application init builds an app context with an analytics client and makes sure the
 * database directory and the LocalDB instance exist. Only then does it publish the context to
 * BravazaAppContextFactory. User init reads that published context, so application init must run
 * first; user init then sets encryption, the user configuration and the cached public keys.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using Bravaza.Model;
using Bravaza.Model.Database;
using Bravaza.Providers;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Bravaza.Services.Configuration;
using ZenneRo.ViewModels;
using Settings = ZenneRo.Properties.Settings;

namespace ZenneRo.Initialization
{
    /// <summary>
    ///   Initialization services for the ZenneRo version. This class takes care of
    ///   initialization of the Bravaza environment, including checking for new Bravaza versions
    ///   and application and user configuration.
    /// </summary>
    public class ZenneRoInitializationService : BaseInitializationService
    {
        /// <summary>
        /// The one initialization service of the program, so the application is initialized once.
        /// </summary>
        public static readonly ZenneRoInitializationService Instance = new ZenneRoInitializationService();

        /// <summary>
        /// Built by OnApplicationInit and published to BravazaAppContextFactory; OnUserInit works
        /// through the factory rather than through this field.
        /// </summary>
        private BravazaAppContext _ctx;

        public override event ProgressChangedEventHandler AppInitProgressChanged;
        public override event ProgressChangedEventHandler UserInitProgressChanged;

        protected override void ApplicationInitAsync()
        {
            OnApplicationInit();
        }

        protected override void UserInitAsync(UserInfoVM userVm, UserCredential userCredential)
        {
            OnUserInit(userVm, userCredential);
        }

        private void OnApplicationInit()
        {
            var globalconfigFile = GlobalConfigProvider.Instance;
            var analyticsClient = InitializeAnalyticsClient();
            _ctx = new BravazaAppContext(analyticsClient, null)
                       {
                           UserFactory = UserFactory.Instance,
                       };

            var sharedDb = BravazaConfiguration.GetDBDir();
            
            if (!sharedDb.Exists)
            {
                sharedDb.Create();
            }

            // An ArgumentException from LocalDB.Instance is taken to mean no instance exists yet,
            // so one is created on the shared directory with the context's Bravaza path.
            try
            {
                var instance = LocalDB.Instance;
            } catch (ArgumentException)
            {
                LocalDB.CreateInstance(sharedDb, _ctx.BravazaPath);
            }

            // Published last, so the factory does not receive a context from this method until the
            // database setup has finished.
            BravazaAppContextFactory.AppContext = _ctx;
        }

        private void OnUserInit(UserInfoVM userVm, UserCredential userCredential)
        {
            BravazaAppContextFactory.AppContext.SymmetricCryptService = RijndaelSymmetric.Instance;
            // Sign-up hands over the new user's configuration; sign-in has set it already.
            ((BravazaAppContext)BravazaAppContextFactory.AppContext).Configuration = userVm.UserConfig ?? BravazaAppContextFactory.AppContext.Configuration;
            UserFactory.Instance.PublicKeyCache = BravazaConfiguration.FetchPublicKeys();
        }

        private GoogleAnalyticsClient InitializeAnalyticsClient()
        {
            TrackingIdentity trackingIdentity = new TrackingIdentity(Settings.Default.analyticsid);
            var appname = Settings.Default.analyticsappname;
            var version = Assembly.GetAssembly(this.GetType()).GetName().Version;
            // The setting is a number of seconds; for example, 300 gives an interval of five
            // minutes.
            var interval = new TimeSpan(0, 0, Settings.Default.analyticsinterval);
            return new GoogleAnalyticsClient(trackingIdentity, appname, null, version, ConnectionMonitorFactory.ConnectionMonitor, interval);
        }
    }
}

/*
 * Tests two configuration classes. XmlConfiguration writes properties to a file and reads them
 * back. BravazaConfiguration is tested across simulated program starts: Run executes each start in
 * a new application domain, so static state is rebuilt there, and TempAppData points the config
 * home at a temp folder for the test's lifetime. ProgramRun derives from MarshalByRefObject, so
 * its methods run inside the other domain and only strings and string arrays cross back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bravaza.Common;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class XmlConfigurationTests
    {
        [Fact]
        public void KeepsPropertiesInItsFileAndAppendsOnAddButReplacesOnSet()
        {
            // A random name in the temp folder that does not exist yet; it is created empty so
            // XmlConfiguration starts from an empty file.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Assert.False(file.Exists);
            File.WriteAllText(file.FullName, "");
            try
            {
                var config = new XmlConfiguration(file);
                // The same path added twice makes two item nodes. GetProperty returns the first
                // value, "a", and GetNodeByPathAndValue finds the one holding "b".
                config.AddProperty("/userconfig/list/item", "a");
                config.AddProperty("/userconfig/list/item", "b");
                Assert.Equal(2, config.GetNodeByPath("/userconfig/list").Children.Count);
                Assert.Equal("a", config.GetProperty("/userconfig/list/item"));
                Assert.Equal("list", config.GetNodeByPathAndValue("/userconfig/list/item", "b").Parent.Name);

                // Setting a value on list replaces its child nodes, as the empty Children shows.
                config.SetProperty("/userconfig/list", "flat");
                config.SetProperty("/userconfig/setupfinished", true);
                Assert.Empty(config.GetNodeByPath("/userconfig/list").Children);
                // Removing returns true once, then false when the property is already gone.
                Assert.True(config.RemoveProperty("/userconfig/setupfinished"));
                Assert.False(config.RemoveProperty("/userconfig/setupfinished"));
                config.Save();

                // A new instance on the same file shows that Save kept the set value and the
                // removal.
                var reloaded = new XmlConfiguration(file);
                Assert.Equal("flat", reloaded.GetString("/userconfig/list"));
                Assert.Null(reloaded.GetProperty("/userconfig/setupfinished"));
            }
            finally
            {
                file.Delete();
            }
        }
    }

    /// <summary>
    /// xUnit runs the tests of this collection one at a time.
    /// </summary>
    [CollectionDefinition("AppData", DisableParallelization = true)]
    public class AppDataCollection
    {
    }

    /// <summary>
    /// Points %APPDATA% (XDG_CONFIG_HOME under Mono) at a temp folder while a test runs.
    /// </summary>
    public abstract class TempAppData : IDisposable
    {
        /// <summary>
        /// Only a path: nothing creates it here, which is why Dispose checks before deleting.
        /// </summary>
        protected readonly string _appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The previous value, which may be null, is put back in Dispose.
        /// </summary>
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        protected TempAppData()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _appData);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            if (Directory.Exists(_appData))
                Directory.Delete(_appData, true);
        }
    }

    /// <summary>
    /// Each run of the program is a new application domain, so BravazaConfiguration loads its
    /// files anew. %APPDATA% points at a temp folder meanwhile.
    /// </summary>
    [Collection("AppData")]
    public class BravazaConfigurationTests : TempAppData
    {
        private static void Run(Action<ProgramRun> act)
        {
            // The new domain takes the current setup, so it loads the same assemblies. The finally
            // unloads it even when act throws.
            var domain = AppDomain.CreateDomain("run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Returns a proxy, so every call on run executes inside the new domain.
                act((ProgramRun)domain.CreateInstanceAndUnwrap(typeof(ProgramRun).Assembly.FullName, typeof(ProgramRun).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void UserFilesCredentialPublicKeysAndProxyOutlastARestart()
        {
            // Passed as a string and rebuilt inside each run.
            string guid = new BravazaGuid().ToString();
            Run(run => run.FirstRun("ann@example.com", "secret pw", guid));
            // The user's config file is named after the address with ".config" added, in the
            // Bravaza folder of the redirected app data.
            Assert.True(File.Exists(Path.Combine(_appData, "Bravaza", "ann@example.com.config")));

            string[] read = null;
            Run(run => read = run.ReadBack("ann@example.com", guid));
            // Setup flag, version, user name, password, public key, proxy user and proxy password,
            // in the order ReadBack returns them.
            Assert.Equal(new[] { "true", "1.2", "ann@example.com", "secret pw", "PEM", "proxy-user", "proxy-pw" }, read);
        }

        [Fact]
        public void ARememberedLoginLosesItsPasswordAndThenIsForgotten()
        {
            string[] read = null;
            Run(run => read = run.Forget("bob@example.com", "pw"));
            Assert.Equal(new[] { "bob@example.com", "no password", "forgotten", "<username not decrypted>" }, read);
        }

        public class ProgramRun : MarshalByRefObject
        {
            private static void Remember(string user, string password)
            {
                // Both the user name and the password are to be stored, with the application's IV
                // string as seed.
                BravazaConfiguration.StoreCredential(new UserCredential
                {
                    StoreUsername = true,
                    StorePassword = true,
                    ApplicationSeed = RijndaelSymmetric.ApplicationIVString,
                    DecryptedUsername = user,
                    SecurePassword = password.ToSecureString()
                });
            }

            public void FirstRun(string user, string password, string guid)
            {
                var config = BravazaConfiguration.CreateNewUserConfigFile(user);
                config.SetProperty(BravazaConfiguration.SetupFinished, "true");
                config.SetProperty(BravazaConfiguration.CurrentVersion, "1.2");
                config.Save();
                Remember(user, password);
                BravazaConfiguration.StorePublicKeys(new Dictionary<BravazaGuid, string> { { new BravazaGuid(guid), "PEM" } });
                BravazaConfiguration.StoreProxyInfo("proxy-user", "proxy-pw");
            }

            public string[] ReadBack(string user, string guid)
            {
                var config = BravazaConfiguration.GetUserConfig(user);
                var known = BravazaConfiguration.PersistedUsername;
                var proxy = BravazaConfiguration.GetProxyInfo();
                return new[]
                {
                    config.GetString(BravazaConfiguration.SetupFinished), config.GetString(BravazaConfiguration.CurrentVersion),
                    known.DecryptedUsername, known.SecurePassword.Unwrap(),
                    BravazaConfiguration.FetchPublicKeys()[new BravazaGuid(guid)], proxy.UserName, proxy.Password
                };
            }

            public string[] Forget(string user, string password)
            {
                // Stores the credential with its password. Reading it back and storing it again
                // drops the password; storing that result again leaves no remembered login.
                Remember(user, password);
                var known = BravazaConfiguration.PersistedUsername;
                known.StoreUsername = true;
                BravazaConfiguration.StoreCredential(known);
                known = BravazaConfiguration.PersistedUsername;
                string withoutPassword = known.SecurePassword == null ? "no password" : "password kept";
                BravazaConfiguration.StoreCredential(known);
                // The name is taken before it is cleared, so it still reads as the stored address.
                string name = known.DecryptedUsername;
                // With an empty DecryptedUsername, ToString gives "<username not decrypted>", as
                // the test expects.
                known.DecryptedUsername = string.Empty;
                return new[] { name, withoutPassword, BravazaConfiguration.PersistedUsername == null ? "forgotten" : "kept", known.ToString() };
            }
        }
    }
}

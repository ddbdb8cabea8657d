/*
 * Runs each user test in a fresh application domain, under a temporary copy of the test host's
 * configuration whose server address uses a free loopback port. Inside that domain, RunInDomain
 * keeps StandIn.Server for the length of the test. RunOnComputer runs the program's application
 * init once per domain and then calls the delegate passed in the domain data "test". OnComputer
 * creates or reuses a named nested domain and points XDG_CONFIG_HOME at a subfolder of that name
 * while a part runs, so a second computer keeps separate local files. Exceptions inside a domain
 * come back as text in its data "failure", and RunIn turns that text into an assertion failure in
 * the caller. The tests cover sign-up, sign-in, stores, password change, password recovery and
 * user lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using Bravaza.Providers;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using Bravaza.Tests.Providers;
using Bravaza.Tests.Services;
using Xunit;
using ZenneRo.Initialization;

namespace Bravaza.Tests.Users
{
    /// <summary>
    /// The user jobs through the calls the view models and the options window make. Each test is
    /// a run of the program in its own application domain, with its own stand-in server, local
    /// database and configuration files; %APPDATA% (XDG_CONFIG_HOME under Mono) points at a temp
    /// folder meanwhile.
    /// </summary>
    [Collection("AppData")]
    public class UserTests : TempAppData
    {
        /// <summary>
        /// Every account made by SignUp uses this password, and SignIn uses it unless another is
        /// passed.
        /// </summary>
        private const string Password = "password 1";
        private const string NewPassword = "password 2";

        /// <summary>
        /// The context is read from the factory on every use, so calls see the context that the
        /// current domain's init set up.
        /// </summary>
        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// The run's configuration is the program's, with the server's address on a free port, so
        /// that the program's clients and connection monitor find the run's stand-in.
        /// </summary>
        internal static void Run(CrossAppDomainDelegate test)
        {
            var setup = AppDomain.CurrentDomain.SetupInformation;
            // Port 0 makes the OS choose a free loopback port; the listener is stopped at once so
            // that the port is free for the server to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var configuration = Path.GetTempFileName();
            // Only the configured server address is replaced, so the run points at the chosen
            // port; the host's own configuration file is left unchanged.
            File.WriteAllText(configuration, File.ReadAllText(setup.ConfigurationFile).Replace("127.0.0.1:8765", "127.0.0.1:" + port));
            // The changed setup is given to CreateDomain, so the new domain reads the temporary
            // copy as its configuration.
            setup.ConfigurationFile = configuration;
            var domain = AppDomain.CreateDomain("run", null, setup);
            try
            {
                // Static fields are per domain, so the port reaches the run's domain only as
                // domain data.
                domain.SetData("port", port);
                RunIn(domain, test, RunInDomain);
            }
            finally
            {
                // The domain is left loaded: under Mono, unloading a domain whose threads still
                // wait (file watchers, queues) hangs or crashes the test host.
                File.Delete(configuration);
            }
        }

        /// <summary>
        /// Runs a part of a run's test on another computer: its own application domain, made at
        /// its first part, on the run's configuration and stand-in, with its own %APPDATA% while a
        /// part runs. The part finds what it shares with the run (the cloud folder) in its
        /// domain's data "shared", and may hand a text back in its data "result".
        /// </summary>
        internal static string OnComputer(string name, string shared, CrossAppDomainDelegate part)
        {
            // The per-name domain is cached in the calling domain's data, so a later call with the
            // same name reuses it, along with whatever state its earlier parts left, such as a
            // signed-in user.
            var domain = (AppDomain)AppDomain.CurrentDomain.GetData(name);
            if (domain == null)
            {
                // The nested domain gets the calling run domain's setup, and so the same temporary
                // configuration and port.
                domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
                AppDomain.CurrentDomain.SetData(name, domain);
            }
            // Environment variables are process-wide, so every domain sees this change. With name
            // "second", the part's application data goes to a "second" subfolder of the run's
            // folder.
            var appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(appData, name));
            try
            {
                domain.SetData("shared", shared);
                // The result is cleared so that a part which sets none returns null, not the text
                // of an earlier part.
                domain.SetData("result", null);
                RunIn(domain, part, RunOnComputer);
                return (string)domain.GetData("result");
            }
            finally
            {
                // The run's folder is restored even when the part fails, so the run's own later
                // calls use their own files again.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            }
        }

        /// <summary>
        /// A failure comes back as text, as the assertions' exceptions do not cross application
        /// domains.
        /// </summary>
        private static void RunIn(AppDomain domain, CrossAppDomainDelegate part, CrossAppDomainDelegate runner)
        {
            domain.SetData("test", part);
            // The failure is cleared so that text left by an earlier part on a reused domain does
            // not fail this one.
            domain.SetData("failure", null);
            domain.DoCallBack(runner);
            var failure = (string)domain.GetData("failure");
            // The message is the whole exception text, including type and stack trace, so the
            // cross-domain failure still shows where it came from.
            Assert.True(failure == null, failure);
        }

        /// <summary>
        /// The run's computer serves the run's stand-in while its test runs.
        /// </summary>
        private static void RunInDomain()
        {
            // The server is disposed in the finally block whether the test passes or fails.
            var server = StandIn.Server;
            try
            {
                RunOnComputer();
            }
            finally
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// The program's application init runs at a computer's first part, as the program starts.
        /// </summary>
        private static void RunOnComputer()
        {
            try
            {
                // Init runs only at a domain's first part; later parts on the same computer keep
                // the context it built.
                if (!BravazaAppContextFactory.IsInitialized())
                {
                    ZenneRoInitializationService.Instance.ApplicationInit(null);
                }
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("test"))();
            }
            catch (Exception e)
            {
                // ToString keeps the exception's type, message, inner exceptions and stack trace
                // in one serializable string.
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
        }

        internal static void SignUp(string email, string question = null, string answer = null)
        {
            IBravazaConfiguration configuration;
            byte[] privateKey;
            // The account has names "First" and "Last" and no invitation code, and an absent
            // answer stays null. The configuration and key returned are discarded.
            Context.UserFactory.CreateUser(null, email, Password.ToSecureString(), "First", "Last", question, answer == null ? null : answer.ToSecureString(), null, out configuration, out privateKey);
        }

        /// <summary>
        /// Signs in as LoginVM does.
        /// </summary>
        internal static void SignIn(string email, string password = Password)
        {
            User.PerformLogin(email, password.ToSecureString());
            // The session's symmetric service is set only after PerformLogin. The sign-in test
            // shows that it encrypts like a passphrase service made from the password.
            Context.SymmetricCryptService = RijndaelSymmetric.Instance;
        }

        private static int Code(Action act)
        {
            // Assert.Throws requires exactly FaultException, not a derived type, and fails if
            // nothing is thrown; the code of the caught exception is returned.
            return Assert.Throws<FaultException>(act).Code;
        }

        private static void AssertKeyPair(IAsymmetricCryptService privateKey, string certificate)
        {
            var data = new byte[] { 1, 2, 3 };
            // Bytes encrypted with the certificate's public key must decrypt with the private key,
            // so the two halves belong to one key pair.
            Assert.Equal(data, privateKey.DecryptWithPrivateKey(AsymmetricFactory.GetAsymmetricService(certificate).EncryptWithPublicKey(data)));
        }

        [Fact]
        public void SigningUpMakesTheCertifiedKeyTheConfigurationAndTheAccountAfterTheServersChecks()
        {
            Run(() =>
            {
                // The server rejects a string that is no address with code 2001 and returns null
                // for an unused address; the same address gets 3004 once its account exists.
                Assert.Equal(2001, Code(() => UserFactory.Instance.CheckAndResolveCustomer("no address")));
                Assert.Null(UserFactory.Instance.CheckAndResolveCustomer("ann@example.com"));
                // Only a code registered on the server passes the invitation check.
                StandIn.Server.AuthorizationCodes.Add("invited");
                Assert.True(UserFactory.Instance.CheckInvitationCode("invited"));
                Assert.False(UserFactory.Instance.CheckInvitationCode("guessed"));

                IBravazaConfiguration configuration;
                byte[] privateKey;
                Context.UserFactory.CreateUser(null, "ann@example.com", Password.ToSecureString(), "Ann", "Lee", "Pet?", "Rex".ToSecureString(), "invited", out configuration, out privateKey);

                Assert.Equal(3004, Code(() => UserFactory.Instance.CheckAndResolveCustomer("ann@example.com")));
                Assert.NotNull(configuration);
                Assert.True(BravazaConfiguration.UserConfigFilePath("ann@example.com").Exists);
                var appData = BravazaConfiguration.GetAppDataDir();
                // The key stored in application data under the account's address equals the one
                // CreateUser returned, and it opens with the password.
                Assert.Equal(privateKey, RSACryptoService.ReadPfxFromStore(appData, "ann@example.com"));
                // The public certificate is written beside it as "<address>.cer".
                AssertKeyPair(AsymmetricFactory.GetAsymmetricService(privateKey, Password.ToSecureString()), File.ReadAllText(Path.Combine(appData.FullName, "ann@example.com.cer")));
                Assert.Equal("Pet?", new User { Name = "ann@example.com" }.GetSecretQuestion());
            });
        }

        [Fact]
        public void SigningInSetsSessionKeysUserDeviceAndConfigurationButNotWithAWrongPassword()
        {
            Run(() =>
            {
                SignUp("bob@example.com");
                // A failed login leaves no current user in the context.
                Assert.Equal(FaultException.SecurityException, Code(() => User.PerformLogin("bob@example.com", "wrong".ToSecureString())));
                Assert.Null(Context.CurrentUser);

                User.PerformLogin("bob@example.com", Password.ToSecureString());
                Assert.Equal("First", Context.CurrentUser.FirstName);
                Assert.Equal(LoginSession.Instance.SessionId, Context.SessionId);
                AssertKeyPair(RSACryptoService.PrivateKeyAsymmetricService, Context.CurrentUser.Certificate);
                // Equal ciphertexts for the same text show that the session's symmetric key is the
                // one derived from the password.
                Assert.Equal(RijndaelSymmetric.CreatePassphraseSymmetricService(Password.ToSecureString()).EncryptToBase64("text"), RijndaelSymmetric.Instance.EncryptToBase64("text"));
                // The device id is kept in the user configuration, and a second sign-in keeps the
                // same id.
                Assert.Equal(Context.DeviceId, Context.Configuration.GetString(BravazaConfiguration.ClientidPath));
                var deviceId = Context.DeviceId;
                SignIn("bob@example.com");
                Assert.Equal(deviceId, Context.DeviceId);

                Context.CurrentUser.Logout();
                // After Logout, the server refuses the session with the not-logged-in code.
                Assert.Equal(FaultException.SecurityExceptionNotLoggedIn, Code(() => UserProvider.Instance.GetSessionUser()));
            });
        }

        [Fact]
        public void TheOwnStoreAndASharedStoreOpenForTheirUsersUntilTheOwnerRemovesIt()
        {
            Run(() =>
            {
                SignUp("carl@example.com");
                SignUp("dora@example.com");
                SignIn("carl@example.com");
                var carl = Context.CurrentUser;
                Assert.Equal(StoreType.Personal, carl.OwnStore.Type);
                // The own store is of type Personal and gives exactly one entry for a one-byte
                // input.
                Assert.Single(carl.OwnStore.CreateSecrets(new byte[] { 7 }));
                var missing = new BravazaGuid();
                // The exception carries the guid that was asked for.
                Assert.Equal(missing, Assert.Throws<StoreNotFoundException>(() => carl.GetStore(missing)).StoreGuid);

                // A store made with no users and a new guid is added for the signed-in user. A
                // content path set afterwards is returned by GetStore when its second argument is
                // true.
                var shared = Store.Create(new IUser[0], new BravazaGuid());
                carl.AddStore(shared);
                shared.ContentPath = "Shared\\Team";
                Assert.Equal("Shared\\Team", carl.GetStore(shared.StoreGuid, true).ContentPath);
                var dora = Context.UserFactory.GetUserByEmail("dora@example.com");
                // The set names only the other account, yet the updated store has two users.
                Assert.Equal(2, shared.Update(new HashSet<IUser> { dora }, null, null).StoreUsers.Count);

                // SignIn switches the current user within the same domain. The other account sees
                // the shared store as not its own, but can use it.
                SignIn("dora@example.com");
                var doraStore = Context.CurrentUser.GetStore(shared.StoreGuid);
                Assert.False(doraStore.IsMine);
                Assert.Single(doraStore.CreateSecrets(new byte[] { 7 }));

                SignIn("carl@example.com");
                // After the owner removes the store, even the owner's lookup throws.
                Context.CurrentUser.RemoveStore(shared.StoreGuid, true);
                Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(shared.StoreGuid, true));
            });
        }

        [Fact]
        public void AfterAPasswordChangeTheNewPasswordSignsInAndTheOldOneFails()
        {
            Run(() =>
            {
                SignUp("eve@example.com");

                // On a computer that eve signs in on for the first time.
                OnComputer("second", null, () =>
                {
                    SignIn("eve@example.com");

                    // OptionsWindow: check the current password, then rewrap the key under the new one.
                    string userName = Context.CurrentUser.Name;
                    // A second login with the current password is the check; a wrong password
                    // would throw here.
                    User.PerformLogin(userName, Password.ToSecureString());
                    // The stored key file is read without a password and then opened with the old
                    // one.
                    byte[] currentCert = RSACryptoService.ReadPfxFromStore(BravazaConfiguration.GetAppDataDir(), userName, null);
                    var asymmetricCryptService = AsymmetricFactory.GetAsymmetricService(currentCert, Password.ToSecureString());
                    // The same key is written out again under the new password, uploaded with the
                    // new password's hash for the session, and stored locally on this computer
                    // only.
                    byte[] newCert = ((RSACryptoService)asymmetricCryptService).GeneratePkcs12FromRawData(NewPassword.ToSecureString());
                    UserProvider.Instance.UploadEncryptedKey(newCert, UserFactory.PasswordHash(NewPassword.ToSecureString()), LoginSession.Instance.SessionId);
                    RSACryptoService.StoreCertificate(BravazaConfiguration.GetAppDataDir(), null, newCert, null, userName);
                });

                // Back on the run's own computer, whose files still hold the key stored at
                // sign-up, the new password signs in and the own store still works.
                SignIn("eve@example.com", NewPassword);
                Assert.Single(Context.CurrentUser.OwnStore.CreateSecrets(new byte[] { 7 }));
                Assert.Equal(FaultException.SecurityException, Code(() => User.PerformLogin("eve@example.com", Password.ToSecureString())));
            });
        }

        [Fact]
        public void RecoveryResetsThePasswordWithTheMailedKeyAndTheAnswerOnly()
        {
            Run(() =>
            {
                SignUp("fay@example.com", "Pet?", "Rex");
                SignUp("gus@example.com");
                // An unknown address gets NotFoundException. An account signed up without a
                // question fails with a message about a missing secondary key.
                Assert.Equal(FaultException.NotFoundException, Code(() => new User { Name = "nobody@example.com" }.GetSecretQuestion()));
                Assert.StartsWith("User has not uploaded a secondary encrypted private key", Assert.Throws<FaultException>(() => new User { Name = "gus@example.com" }.GetSecretQuestion()).Message);

                var mail = new StringWriter();
                // Console output is captured, and the mailed key is taken from it: mailedKey
                // returns the last run of digits before trailing whitespace, so output ending "...
                // 4821\n" gives "4821".
                Console.SetOut(mail);
                Func<string> mailedKey = () => Regex.Match(mail.ToString(), @"(\d+)\s*$").Groups[1].Value;
                var user = new User { Name = "fay@example.com" };
                // Asking for the question also puts a key into the captured output.
                Assert.Equal("Pet?", user.GetSecretQuestion());
                var key = mailedKey();
                // Once the temporary key is removed, even the right answer fails with an
                // AuthenticationCode failure.
                user.RemoveTemporaryKey();
                Assert.Equal(FailureSourceType.AuthenticationCode, user.ResetPasswordWithAnswer(user.Name, NewPassword.ToSecureString(), "Rex".ToSecureString(), key).FailureSource);

                // After a wrong answer the page keeps the key for another try.
                user.GetSecretQuestion();
                // A wrong answer fails with AnswerSecretQuestion. The following try reads the same
                // captured key and succeeds, returning null, so the reset then holds for sign-in.
                Assert.Equal(FailureSourceType.AnswerSecretQuestion, user.ResetPasswordWithAnswer(user.Name, NewPassword.ToSecureString(), "Max".ToSecureString(), mailedKey()).FailureSource);
                Assert.Null(user.ResetPasswordWithAnswer(user.Name, NewPassword.ToSecureString(), "Rex".ToSecureString(), mailedKey()));
                SignIn(user.Name, NewPassword);
                Assert.Equal(FaultException.SecurityException, Code(() => User.PerformLogin(user.Name, Password.ToSecureString())));
            });
        }

        [Fact]
        public void UsersAreFoundByAddressAliasAndGuidAndTheirKeysAreKeptInTheDeviceConfiguration()
        {
            Run(() =>
            {
                SignUp("hal@example.com");
                SignUp("ida@example.com");
                SignIn("hal@example.com");
                var hal = Context.CurrentUser;
                var factory = Context.UserFactory;
                // The cache is loaded from the device configuration, which at this point lacks the
                // other account's key.
                factory.PublicKeyCache = BravazaConfiguration.FetchPublicKeys();

                Assert.Equal(FaultException.NotFoundException, Code(() => factory.GetUserByEmail("nobody@example.com")));
                // A lookup by address stores that user's certificate in the device configuration,
                // keyed by guid, as the final comparison checks.
                var ida = factory.GetUserByEmail("ida@example.com");
                Assert.Equal("ida@example.com", ida.ToString());
                factory.PublicKeyCache = BravazaConfiguration.FetchPublicKeys();
                var halByGuid = factory.GetUserByGuid(hal.Guid);
                Assert.Equal("hal@example.com", halByGuid.Name);
                Assert.Equal(new[] { ida.Certificate, hal.Certificate }, new[] { BravazaConfiguration.FetchPublicKeys()[ida.Guid], BravazaConfiguration.FetchPublicKeys()[hal.Guid] });

                var alias = new MailAddress("hal@work.example");
                // The primary address matches regardless of letter case, while an alias matches
                // only after AddEmailAlias.
                Assert.True(hal.HasEmailAddress(new MailAddress("HAL@example.com")));
                Assert.False(hal.HasEmailAddress(alias));
                hal.AddEmailAlias(alias);
                Assert.True(hal.HasEmailAddress(alias));
                // The server resolves the alias to the same account.
                Assert.Equal(hal.Guid, factory.GetUserByEmail(alias.Address).Guid);
                // The user fetched by guid before the alias was added does not match it unless the
                // second argument is true.
                Assert.False(halByGuid.HasEmailAddress(alias));
                Assert.True(halByGuid.HasEmailAddress(alias, true));
            });
        }
    }
}

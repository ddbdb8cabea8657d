using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Controls;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Properties;
using Bravaza.Model.UserContact;
using Bravaza.Providers;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using log4net;
using EmailContactInfo = Bravaza.Providers.UserService.EmailContactInfo;
using WsUser = Bravaza.Providers.UserService.User;

namespace Bravaza.Model
{
    /// <summary>
    /// A user of the Bravaza services: the account data from the user service, the user's stores
    /// (kept in memory and in the local database for offline use) and the sign-in, which sets up
    /// the session, the user's keys and the configuration for the rest of the program.
    /// </summary>
    public class User : IUser
    {
        private const string DeviceType = "Windows";

        private static ILog logger;
        private readonly Dictionary<BravazaGuid, IStore> _stores = new Dictionary<BravazaGuid, IStore>();
        private List<string> _emailAliases = new List<string>();
        private IStore _ownStore;

        public User()
        {
        }

        internal User(WsUser wsUser)
        {
            Guid = new BravazaGuid(wsUser.guid);
            Name = wsUser.email;
            FirstName = wsUser.firstName;
            LastName = wsUser.lastName;
            SecretQuestion = wsUser.secretQuestion;
            Certificate = wsUser.certificate;
            Csr = wsUser.csr;
            _emailAliases = EmailAliases(wsUser);
        }

        /// <summary>
        /// The validation rules of the user's fields. The rules are WPF types, so they are kept in
        /// a holder class that is loaded only when the rules are asked for.
        /// </summary>
        public static IDictionary<UserRule, ValidationRule> Rules
        {
            get { return RuleSet.Rules; }
        }

        public BravazaGuid Guid { get; private set; }

        /// <summary>
        /// The e-mail address the user signs in with.
        /// </summary>
        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EncryptedWithPassword { get; private set; }

        public string EncryptedWithAnswer { get; private set; }

        public string SecretQuestion { get; set; }

        /// <summary>
        /// The user's certificate as PEM; the store secrets for the user are encrypted with it.
        /// </summary>
        public string Certificate { get; private set; }

        public string Csr { get; private set; }

        /// <summary>
        /// The user's personal store, from the server, or from the local database when the server
        /// cannot be reached.
        /// </summary>
        public IStore OwnStore
        {
            get
            {
                lock (_stores)
                {
                    if (_ownStore == null)
                    {
                        try
                        {
                            _ownStore = Store.CreateFromWSStore(StoreProvider.Instance.GetOwnStore());
                            Persist(_ownStore);
                        }
                        catch (System.ServiceModel.CommunicationException e)
                        {
                            Log.Warn("Reading the own store from the local database", e);
                            _ownStore = ReadFromLocalDB(c => LocalDB.Instance.GetCurrentActiveStores(c).FirstOrDefault(s => s.Type == StoreType.Personal));
                        }
                    }
                    return _ownStore;
                }
            }
        }

        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(User))); }
        }

        /// <summary>
        /// Signs the user in and sets what the program reads after sign-in: the session, the
        /// user's private key, the passphrase crypto service, the current user, the device id and
        /// the user's configuration, which is made when this computer has none yet, and the user's
        /// key on this computer. A wrong password is a FaultException with code 3000.
        /// </summary>
        public static void PerformLogin(string username, SecureString password)
        {
            BravazaConfiguration configuration;
            try
            {
                configuration = BravazaConfiguration.GetUserConfig(username);
            }
            catch (System.IO.FileNotFoundException)
            {
                configuration = BravazaConfiguration.CreateNewUserConfigFile(username);
            }
            var deviceId = configuration.GetString(BravazaConfiguration.ClientidPath);
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = GuidFactory.CreateNewGuid().ToString();
                configuration.SetProperty(BravazaConfiguration.ClientidPath, deviceId);
                configuration.Save();
            }

            var login = UserProvider.Instance.PasswordLogin(username, UserFactory.PasswordHash(password), deviceId, DeviceType);
            RSACryptoService.PrivateKeyAsymmetricService = AsymmetricFactory.GetAsymmetricService(login.privateKey, password);
            // The options window's password change reads the key from this computer.
            RSACryptoService.StoreCertificate(BravazaConfiguration.GetAppDataDir(), null, login.privateKey, null, username);
            RijndaelSymmetric.CreatePassphraseSymmetricService(password);

            var context = BravazaAppContextFactory.AppContext;
            context.CurrentUser = new User(UserProvider.Instance.GetSessionUser());
            context.SessionId = login.sessionId;
            context.DeviceId = deviceId;
            context.Configuration = configuration;
            Log.InfoFormat("{0} signed in", username);
        }

        /// <summary>
        /// Nothing calls this; a sign-in needs the password, which the user does not keep.
        /// </summary>
        public void Reconnect()
        {
            throw new NotSupportedException("Sign in again with PerformLogin");
        }

        public void Logout()
        {
            UserProvider.Instance.Logout();
            RSACryptoService.PrivateKeyAsymmetricService = null;
            LoginSession.Instance.PrivateKey = null;
        }

        /// <summary>
        /// Compares the address, ignoring case, with the sign-in address and the e-mail aliases;
        /// refresh reads the aliases from the server first.
        /// </summary>
        public bool HasEmailAddress(MailAddress address, bool refresh = false)
        {
            if (refresh)
            {
                _emailAliases = EmailAliases(UserProvider.Instance.GetSessionUser());
            }
            return string.Equals(Name, address.Address, StringComparison.OrdinalIgnoreCase)
                || _emailAliases.Any(e => string.Equals(e, address.Address, StringComparison.OrdinalIgnoreCase));
        }

        public void AddEmailAlias(MailAddress address)
        {
            var wsUser = UserProvider.Instance.GetSessionUser();
            var alias = new EmailContactInfo { email = address.Address, type = Providers.UserService.EmailType.OTHER };
            wsUser.contactInfos = (wsUser.contactInfos ?? new Providers.UserService.AbstractContactInfo[0]).Concat(new[] { alias }).ToArray();
            UserProvider.Instance.UpdateUser(wsUser);
            _emailAliases = EmailAliases(wsUser);
        }

        /// <summary>
        /// The store from memory, else from the server (and then kept in the local database), or
        /// from the local database when the server cannot be reached. forceFetchFromServer skips
        /// the copy in memory.
        /// </summary>
        /// <exception cref="StoreNotFoundException">when no store has the guid</exception>
        public IStore GetStore(BravazaGuid storeGuid, bool forceFetchFromServer = false)
        {
            // The scanner's parallel checks ask for one store at once; one fetches and keeps it
            // while the others wait, as parallel writes of one store row conflict.
            lock (_stores)
            {
                IStore store;
                if (forceFetchFromServer || !_stores.TryGetValue(storeGuid, out store))
                {
                    try
                    {
                        store = Store.CreateFromWSStore(StoreProvider.Instance.GetStore(storeGuid));
                        Persist(store);
                    }
                    catch (System.ServiceModel.CommunicationException e)
                    {
                        Log.Warn("Reading store " + storeGuid + " from the local database", e);
                        store = ReadFromLocalDB(c => LocalDB.Instance.GetStore(c, storeGuid));
                    }
                    if (store == null)
                    {
                        throw new StoreNotFoundException(storeGuid);
                    }
                    _stores[storeGuid] = store;
                }
                return store;
            }
        }

        public void AddStore(IStore shareStore)
        {
            lock (_stores)
            {
                _stores[shareStore.StoreGuid] = shareStore;
                Persist(shareStore);
            }
        }

        /// <summary>
        /// Marks the store deleted in the local database and, when asked, removes it on the
        /// server (Store.Delete).
        /// </summary>
        public void RemoveStore(BravazaGuid storeGuid, bool removeFromServer = false)
        {
            lock (_stores)
            {
                GetStore(storeGuid).Delete(removeFromServer);
                _stores.Remove(storeGuid);
            }
        }

        /// <summary>
        /// The name, as a list of users shows each one.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public bool HasSecretQuestion()
        {
            return !string.IsNullOrEmpty(SecretQuestion);
        }

        /// <summary>
        /// Asks the server for the question and starts a password recovery, which sends the user
        /// a temporary key by e-mail.
        /// </summary>
        public string GetSecretQuestion()
        {
            return UserProvider.Instance.GetSecretQuestion(Name, true).secretQuestion;
        }

        /// <summary>
        /// Uploads the signed-in user's private key as a PKCS#12 under the answer, with the
        /// question and the hash of the answer.
        /// </summary>
        public void EnablePasswordRecovery(string secretQuestion, SecureString password, SecureString secretAnswer)
        {
            var key = (RSACryptoService)AsymmetricFactory.GetAsymmetricService(LoginSession.Instance.PrivateKey, password);
            UserProvider.Instance.UpdateRecoveryKey(key.GeneratePkcs12FromRawData(secretAnswer), secretQuestion, UserFactory.AnswerHash(secretAnswer));
            SecretQuestion = secretQuestion;
        }

        /// <summary>
        /// Confirms the temporary key, opens the recovery key with the answer and uploads the key
        /// again under the new password. Returns null on success, else what failed.
        /// </summary>
        /// <exception cref="NoEncryptionKeyException">when the server holds no recovery key</exception>
        public ITemporaryKeyResponse ResetPasswordWithAnswer(string username, SecureString newPassword, SecureString secretAnswer, string temporaryKey)
        {
            var confirmation = UserProvider.Instance.ConfirmTemporaryKey(username, temporaryKey);
            if (confirmation.confirmationFailed)
            {
                return new TemporaryKeyResponse(confirmation.attemptsLeft, confirmation.failureMessage, confirmation.failureKey, FailureSourceType.AuthenticationCode);
            }
            if (confirmation.privateKey == null)
            {
                throw new NoEncryptionKeyException();
            }

            RSACryptoService key;
            try
            {
                key = (RSACryptoService)AsymmetricFactory.GetAsymmetricService(confirmation.privateKey, secretAnswer);
            }
            catch (CryptographicException)
            {
                return new TemporaryKeyResponse(confirmation.attemptsLeft, Resources.WrongSecurityAnswer, 0, FailureSourceType.AnswerSecretQuestion);
            }
            var pkcs12 = key.GeneratePkcs12FromRawData(newPassword);
            RSACryptoService.StoreCertificate(BravazaConfiguration.GetAppDataDir(), null, pkcs12, null, username);
            UserProvider.Instance.UploadEncryptedKey(pkcs12, UserFactory.PasswordHash(newPassword), confirmation.sessionId);
            return null;
        }

        public void RemoveTemporaryKey()
        {
            UserProvider.Instance.RemoveTemporaryKey(Name);
        }

        private static List<string> EmailAliases(WsUser wsUser)
        {
            return (wsUser.contactInfos ?? new Providers.UserService.AbstractContactInfo[0]).OfType<EmailContactInfo>().Select(c => c.email).ToList();
        }

        private static void Persist(IStore store)
        {
            if (store == null)
            {
                return;
            }
            DBConnection conn = null;
            try
            {
                if (!LocalDB.Instance.CreateConnection(out conn, true) || !LocalDB.Instance.AddOrUpdateStore(conn, store))
                {
                    throw new UnableToUpdateStoreException();
                }
                LocalDB.Instance.CommitTransaction(conn);
            }
            finally
            {
                LocalDB.Instance.EndConnection(conn);
            }
        }

        private static IStore ReadFromLocalDB(Func<DBConnection, IStore> read)
        {
            DBConnection conn = null;
            try
            {
                if (!LocalDB.Instance.CreateConnection(out conn, false))
                {
                    throw new UnableToCreateConnectionException();
                }
                return read(conn);
            }
            finally
            {
                LocalDB.Instance.EndConnection(conn);
            }
        }

        /// <summary>
        /// Loaded on the first use of User.Rules only, so that User itself needs no WPF types.
        /// </summary>
        private static class RuleSet
        {
            private const int NameMaxLength = 50;
            private const int SecretMaxLength = 255;

            internal static readonly IDictionary<UserRule, ValidationRule> Rules = new Dictionary<UserRule, ValidationRule>
            {
                { UserRule.Email, new EmailValidationRule { IsRequired = true } },
                { UserRule.FirstName, new NameValidationRule { IsRequired = true, MaxLength = NameMaxLength } },
                { UserRule.LastName, new NameValidationRule { IsRequired = true, MaxLength = NameMaxLength } },
                { UserRule.SelectedSecretQuestionLenghtCheck, new StringValidationRule { IsRequired = true, MaxLength = SecretMaxLength } },
                { UserRule.SecretAnswerLenghtCheck, new StringValidationRule { IsRequired = true, MaxLength = SecretMaxLength } }
            };
        }
    }
}

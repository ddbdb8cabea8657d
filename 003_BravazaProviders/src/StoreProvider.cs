using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.UserContact;
using Bravaza.Providers.StoreService;
using Bravaza.Services;

namespace Bravaza.Providers
{
    /// <summary>
    /// The one client of the store service, made from the StoreService_v2_0 endpoint in the
    /// application configuration. Calls use the session of LoginSession.
    /// </summary>
    public class StoreProvider : IStoreProvider
    {
        private static StoreProvider _instance;
        private readonly StoreService_v2_0Client _client = ServiceClient.Create("StoreService_v2_0", (binding, address) => new StoreService_v2_0Client(binding, address));
        private string _userSessionId;
        private string _sessionUserGuid;

        public static StoreProvider Instance
        {
            get { return _instance ?? (_instance = new StoreProvider()); }
        }

        private static string SessionId
        {
            get { return LoginSession.Instance.SessionId; }
        }

        /// <summary>
        /// The guid of the session's user, fetched once a session.
        /// </summary>
        private string SessionUserGuid
        {
            get
            {
                if (_userSessionId != SessionId)
                {
                    _sessionUserGuid = UserProvider.Instance.GetSessionUser().guid;
                    _userSessionId = SessionId;
                }
                return _sessionUserGuid;
            }
        }

        /// <summary>
        /// Creates a shared store with one key pair, whose PKCS#12 is protected by the hex string
        /// of a new secret; the secret is encrypted for the creator (the owner) and for each
        /// participant with the user's certificate.
        /// </summary>
        public StoreService.Store CreateSharedStore(BravazaGuid storeGuid, BravazaGuid creatorGuid, IEnumerable<IUser> participants)
        {
            var secret = NewSecret();
            var secretHex = Model.Store.ByteArrayToString(secret);
            var keyContainer = RSACryptoService.CreateKeyContainer("CN=Bravaza store", secretHex);
            var creatorCertificate = UserProvider.Instance.GetUser(creatorGuid.ToString()).certificate;
            var store = new StoreService.Store
            {
                storeGuid = storeGuid.ToString(),
                type = StoreService.StoreType.SHARED,
                keyPairs = new[] { new StoreService.KeyPair { publicKey = Pem(new X509Certificate2(keyContainer, secretHex)), keyContainer = keyContainer } },
                storeUsers = new[] { NewStoreUser(creatorGuid.ToString(), creatorCertificate, StoreService.StoreUserType.OWNER, new[] { secret }) }
                    .Concat(participants.Select(u => NewStoreUser(u.Guid.ToString(), u.Certificate, StoreService.StoreUserType.PARTAKER, new[] { secret })))
                    .ToArray()
            };
            return WithUserProperties(_client.createStore(SessionId, store));
        }

        /// <summary>
        /// The new users get the store's secrets, read with the current user's private key and
        /// encrypted with each new user's certificate.
        /// </summary>
        public StoreService.Store AddAndRemoveUsers(BravazaGuid storeGuid, HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids)
        {
            StoreService.Store store = null;
            if (newParticipants != null && newParticipants.Count > 0)
            {
                var mySecrets = GetStore(storeGuid).storeUsers.First(u => u.storeUserGuid == SessionUserGuid).secrets;
                var secrets = mySecrets.Select(s => RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(s)).ToList();
                var storeUsers = newParticipants.Select(u => NewStoreUser(u.Guid.ToString(), u.Certificate, StoreService.StoreUserType.PARTAKER, secrets)).ToArray();
                store = WithUserProperties(_client.addUsers(SessionId, storeGuid.ToString(), storeUsers));
            }
            if (removedParticipantGuids != null && removedParticipantGuids.Count > 0)
            {
                store = WithUserProperties(_client.removeUsers(SessionId, storeGuid.ToString(), removedParticipantGuids.ToArray()));
            }
            return store ?? GetStore(storeGuid);
        }

        /// <summary>
        /// The user properties that hold the content path for the user: a new user secret
        /// encrypted with the user's certificate, and the path encrypted with that secret, both as
        /// Base64. Store reads them back.
        /// </summary>
        public Dictionary<string, string> CreateContentPath(BravazaGuid userGuid, string contentPath)
        {
            byte[] userSecret;
            var encryptedPath = BravazaAppContextFactory.AppContext.SymmetricCryptService.EncryptUTF8TextNewKey(contentPath, out userSecret);
            var certificate = UserProvider.Instance.GetUser(userGuid.ToString()).certificate;
            return new Dictionary<string, string>
            {
                { "userSecret", Convert.ToBase64String(AsymmetricFactory.GetAsymmetricService(certificate).EncryptWithPublicKey(userSecret)) },
                { "contentPath", Convert.ToBase64String(encryptedPath) }
            };
        }

        public void UpdateUserProperties(BravazaGuid storeGuid, BravazaGuid userGuid, Dictionary<string, string> properties)
        {
            var wsProperties = properties.Select(p => new Property { key = p.Key, value = p.Value }).ToArray();
            _client.changeStoreUserProperties(SessionId, storeGuid.ToString(), userGuid.ToString(), wsProperties);
        }

        public StoreService.Store GetStore(BravazaGuid storeGuid)
        {
            var stores = _client.getStoresFull(SessionId, StoreService.StoreType.ALL, new[] { storeGuid.ToString() });
            return stores == null || stores.Length == 0 ? null : WithUserProperties(stores[0]);
        }

        public bool SetUserProperty(BravazaGuid storeGuid, string name, string value)
        {
            var property = new Property { key = name, value = value };
            _client.changeStoreUserProperties(SessionId, storeGuid.ToString(), SessionUserGuid, new[] { property });
            return true;
        }

        public string GetUserProperty(BravazaGuid storeGuid, string name)
        {
            var properties = GetUserProperties(storeGuid);
            string value;
            return properties != null && properties.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetUserProperties(BravazaGuid storeGuid)
        {
            var store = GetStore(storeGuid);
            return store == null || store.properties == null ? null : store.properties.ToDictionary(p => p.key, p => p.value);
        }

        public void RemoveStore(BravazaGuid storeGuid)
        {
            _client.removeStore(SessionId, storeGuid.ToString());
        }

        public bool AddSecrets(BravazaGuid storeGuid, string secretHash, IEnumerable<StoreSecret> secrets)
        {
            var wsSecrets = secrets.Select(s => new StoreService.StoreSecret { keyIndex = s.KeyIndex, keyContainer = s.KeyContainer, secret = s.Secret }).ToArray();
            return _client.addSecrets(SessionId, storeGuid.ToString(), secretHash, wsSecrets);
        }

        public Collection<StoreSecret> GetSecrets(string secretHash)
        {
            var wsSecrets = _client.getSecrets(SessionId, secretHash) ?? new StoreService.StoreSecret[0];
            return new Collection<StoreSecret>(wsSecrets.Select(s => new StoreSecret(s.keyIndex, s.keyContainer, s.secret, new BravazaGuid(s.storeGuid))).ToList());
        }

        /// <summary>
        /// The secrets are encrypted with the current user's certificate, as for any store user.
        /// </summary>
        public StoreService.Store JoinStore(BravazaGuid storeGuid, string secretHash, byte[] signature, IEnumerable<byte[]> secrets)
        {
            var certificate = UserProvider.Instance.GetUser(SessionUserGuid).certificate;
            var storeUser = NewStoreUser(SessionUserGuid, certificate, StoreService.StoreUserType.PARTAKER, secrets);
            return WithUserProperties(_client.joinStore(SessionId, storeGuid.ToString(), secretHash, signature, storeUser.secrets));
        }

        public void Close()
        {
            UserProvider.Close(_client);
        }

        /// <summary>
        /// The current user's PERSONAL store, or null when the server has none.
        /// </summary>
        public StoreService.Store GetOwnStore()
        {
            var stores = _client.getStoresFull(SessionId, StoreService.StoreType.PERSONAL, null);
            return stores == null || stores.Length == 0 ? null : WithUserProperties(stores[0]);
        }

        private static byte[] NewSecret()
        {
            var secret = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(secret);
            }
            return secret;
        }

        /// <summary>
        /// A store user whose secrets are encrypted (RSA, PKCS#1 v1.5) with its certificate.
        /// </summary>
        private static StoreService.StoreUser NewStoreUser(string userGuid, string certificate, StoreService.StoreUserType type, IEnumerable<byte[]> secrets)
        {
            var publicKey = AsymmetricFactory.GetAsymmetricService(certificate);
            return new StoreService.StoreUser { storeUserGuid = userGuid, type = type, secrets = secrets.Select(publicKey.EncryptWithPublicKey).ToArray() };
        }

        private static string Pem(X509Certificate2 certificate)
        {
            return "-----BEGIN CERTIFICATE-----\n"
                + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n";
        }

        /// <summary>
        /// A store's properties are read as the current user's store-user properties (user
        /// secret and content path, see GetUserProperties), so those are put there.
        /// </summary>
        private StoreService.Store WithUserProperties(StoreService.Store store)
        {
            var storeUser = store.storeUsers == null ? null : store.storeUsers.FirstOrDefault(u => u.storeUserGuid == SessionUserGuid);
            store.properties = storeUser == null ? null : storeUser.properties;
            return store;
        }
    }
}

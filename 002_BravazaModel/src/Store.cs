/*
 * Wraps a store record from the web service in a local object and keeps it in line with both the
 * server and the local cache database. CreateFromWSStore is the single path from a service store
 * to a Store: it copies the users, key pairs and properties, keeps a cached invalid flag, and
 * decrypts the current user's content path. Create, JoinStore, Update and RefreshFromServer all
 * end there. Update and Delete write to the server first and then to the local database,
 * committing only after the local write succeeds. The provider is held in a static field, so one
 * set through Create serves every later call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Common;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using Bravaza.Providers;
using Bravaza.Providers.StoreService;
using Bravaza.Services;
using Microsoft.Isam.Esent;
using log4net;
using IAnalyticsClient = Bravaza.Services.Analytics.IAnalyticsClient;
namespace Bravaza.Model
{
    public class Store : IStore
    {
        /// <summary>
        /// Created on first use by the Log property.
        /// </summary>
        private static ILog logger;

        /// <summary>
        /// Static, so a provider passed to Create replaces the default for every Store until
        /// another one is passed.
        /// </summary>
        private static IStoreProvider _storeProvider;
        /// <summary>
        /// Holds the decrypted path; CreateFromWSStore writes it directly so the ContentPath
        /// setter's server update does not run.
        /// </summary>
        private string _contentPath;

        /// <summary>
        /// Leaves KeyPairs, Secrets, StoreUsers, Properties and Version unset; CreateFromWSStore
        /// fills them after construction.
        /// </summary>
        public Store(BravazaGuid guid, int keyIndex, bool deleted, StoreType type, BravazaGuid ownerGuid, string contentPath)
        {
            StoreGuid = guid;
            KeyIndex = keyIndex;
            Deleted = deleted;
            Type = type;
            OwnerGuid = ownerGuid;
            _contentPath = contentPath;
        }

        /// <summary>
        /// Index of the newest key pair: the key pair count minus one, so 3 pairs give 2 and none
        /// gives -1.
        /// </summary>
        public int KeyIndex { get; set; }

        public List<KeyPair> KeyPairs { get; set; }

        /// <summary>
        /// Encrypted secrets for the current user only, in the same order as KeyPairs;
        /// CreateSecrets reads them by that index.
        /// </summary>
        public IList<byte[]> Secrets { get; set; }

        public Collection<StoreUser> StoreUsers { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public BravazaGuid StoreGuid { get; set; }

        public bool IsMine 
        {
            get 
            {
                // A store with no known owner is never the current user's.
                return OwnerGuid != null && OwnerGuid.Equals(BravazaAppContextFactory.AppContext.CurrentUser.Guid);
            }
        }

        public BravazaGuid OwnerGuid { get; set; }

        public StoreType Type { get; set; }

        public long Version { get; set; }

        public bool Deleted { get; set; }

        /// <summary>
        /// Inverse view of Deleted, used when copying the invalid flag from the local cache.
        /// </summary>
        public bool Valid
        {
            get { return !Deleted; }
            set { Deleted = !value; }
        }

        public string ContentPath
        {
            get
            {
                return _contentPath;
            }
            // The field changes before the server call, so it keeps the new value even when the
            // update below throws.
            set
            {
                _contentPath = value;
                try
                {
                    // Null participant sets with a non-null path make Update store the path in the
                    // server's user properties and the local cache.
                    Update(null, null, value);
                }
                catch (FaultException e)
                {
                    // Only FaultException is caught here; other failures reach the caller.
                    Log.WarnFormat("Error when trying to update contentPath to {0} on server: {1}", value, e.Message);
                }
            }
        }

        protected static IStoreProvider StoreProvider
        {
            // Falls back to the shared provider instance when no provider has been passed to
            // Create.
            get { return _storeProvider ?? Providers.StoreProvider.Instance; }
        }

        protected virtual IAnalyticsClient Analytics
        {
            get { return BravazaAppContextFactory.AppContext.Analytics; }
        }

        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(Store))); }
        }

        /// <summary>
        /// A non-null provider is stored for all later static and instance calls, not just this
        /// one.
        /// </summary>
        public static IStore Create(IEnumerable<IUser> participants, BravazaGuid storeGuid, IStoreProvider storeProvider = null)
        {
            if (storeProvider != null)
            {
                _storeProvider = storeProvider;
            }

            var wsStore = StoreProvider.CreateSharedStore(storeGuid, BravazaAppContextFactory.AppContext.CurrentUser.Guid, participants);
            return CreateFromWSStore(wsStore);
        }

        /// <summary>
        /// A null service store yields null, which RefreshFromServer and Update pass on to their
        /// callers.
        /// </summary>
        public static Store CreateFromWSStore(Providers.StoreService.Store wsStore)
        {
            if (wsStore == null) return null;
            BravazaGuid ownerGuid = null;
            Collection<StoreUser> users = new Collection<StoreUser>();
            var userSecrets = new List<byte[]>();
            Dictionary<string, string> userProperties = null;

            if (wsStore.storeUsers != null)
            {
                foreach (var wsStoreUser in wsStore.storeUsers)
                {
                    // Each service user becomes a StoreUser; any type other than OWNER maps to
                    // Partaker.
                    users.Add(new StoreUser(wsStoreUser.secrets, 
                        wsStoreUser.properties == null? null : 
                            wsStoreUser.properties.ToDictionary(
                                property => property.key,
                                property => property.value), 
                        new BravazaGuid(wsStoreUser.storeUserGuid), 
                        wsStoreUser.type == Providers.StoreService.StoreUserType.OWNER? 
                            StoreUserType.Owner:
                            StoreUserType.Partaker));
                            
                    // If several users are OWNER, the last one in the list sets the owner guid.
                    if (wsStoreUser.type == Providers.StoreService.StoreUserType.OWNER)
                    {
                        ownerGuid = new BravazaGuid(wsStoreUser.storeUserGuid);
                    }

                    // Compares the service's string guid with the current user's guid as text, and
                    // takes that user's secrets and properties.
                    if (wsStoreUser.storeUserGuid.Equals(BravazaAppContextFactory.AppContext.CurrentUser.Guid.ToString()))
                    {
                        userSecrets = new List<byte[]>(wsStoreUser.secrets);
                        userProperties = users.Last().Properties;
                    }
                }
            }
            // The store always starts valid; only the local cache check below can mark it invalid.
            var store = new Store(new BravazaGuid(wsStore.storeGuid), wsStore.keyPairs != null ? wsStore.keyPairs.Length - 1 : -1, false,
                wsStore.type == Providers.StoreService.StoreType.SHARED? StoreType.Shared : StoreType.Personal, ownerGuid, null)
                {
                    KeyPairs = new List<KeyPair>()
                };
            if (wsStore.keyPairs != null)
            {
                foreach (var wsKeyPair in wsStore.keyPairs)
                {
                    store.KeyPairs.Add(new KeyPair(wsKeyPair.publicKey, wsKeyPair.keyContainer));
                }
            }

            store.Properties = wsStore.properties == null ? null : 
                wsStore.properties.ToDictionary(property => property.key, property => property.value);
            store.Secrets = userSecrets;
            store.StoreUsers = users;
            // An empty or missing version becomes 1; "7" becomes 7, and a non-numeric string makes
            // long.Parse throw.
            store.Version = string.IsNullOrEmpty(wsStore.version) ? 1 : long.Parse(wsStore.version);

            DBConnection conn = null;
            {
                try
                {
                    // The second argument is false here and in RefreshFromServer, and no commit
                    // follows; Update and Delete pass true and commit.
                    if (!LocalDB.Instance.CreateConnection(out conn, false))
                    {
                        throw new UnableToCreateConnectionException();
                    }

                    // If invalid in cache db(local) keep it invalid
                    var localStore = LocalDB.Instance.GetStore(conn, store.StoreGuid);
                    if (localStore != null && !localStore.Valid)
                    {
                        store.Valid = false;
                    }
                }
                finally
                {
                    // Runs even when the connection was never created, so conn may still be null
                    // here.
                    LocalDB.Instance.EndConnection(conn);
                }

                try
                {
                    // The content path is kept in the current user's own store-user properties,
                    // so this makes no extra call; the store's properties stand in when the user
                    // is not among the store users. A missing userSecret leaves the path null.
                    store._contentPath = store.GetContentPathFromUserProps(userProperties ?? store.Properties);
                }
                catch (CryptographicException)
                {
                    // Ignore crypto exceptions
                }

                // A CryptographicException while reading the path leaves the content path null,
                // and the store is still returned.
                return store;
            }
        }

        #region Non persistent methods

        /// <summary>
        /// Looks up existing store secrets on the server by the secret hash that JoinStore and
        /// AddSecrets also use.
        /// </summary>
        public static Collection<StoreSecret> GetSecrets(string secretHash)
        {
            return StoreProvider.GetSecrets(secretHash);
        }

        /// <summary>
        /// Opens each store secret with the key container the typed key protects, and joins the
        /// store with them under the hash of the key.
        /// </summary>
        public static Store JoinStore(BravazaGuid storeGuid, string trimmedString, byte[] secretKey, byte[] signature, Collection<StoreSecret> storeSecrets)
        {
            // The query is deferred, so the decryption runs when ToList is called inside the
            // JoinStore argument list. Sorting by KeyIndex puts the secrets in key order.
            var secrets = storeSecrets.OrderBy(s => s.KeyIndex)
                .Select(s => RSACryptoService.CreateFromKeyContainer(s.KeyContainer, trimmedString).DecryptWithPrivateKey(s.Secret));
            // The hash is the Base64 of the 20-byte SHA1 digest of the key, which is always 28
            // characters.
            var secretHash = Convert.ToBase64String(SHA1.Create().ComputeHash(secretKey));
            return CreateFromWSStore(StoreProvider.JoinStore(storeGuid, secretHash, signature, secrets.ToList()));
        }

        #endregion

        #region Persistent methods

        /// <summary>
        /// The participant change is sent first and outside the local transaction, so it stays on
        /// the server even if a later step throws.
        /// </summary>
        public IStore Update(HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids, string contentPath)
        {
            var wsStore = StoreProvider.AddAndRemoveUsers(StoreGuid, newParticipants, removedParticipantGuids);

            DBConnection conn = null;
            try
            {
                if (!LocalDB.Instance.CreateConnection(out conn, true))
                {
                    throw new UnableToCreateConnectionException();
                }
                // Check if we should update the content path as well
                if (contentPath != null)
                {
                    // The path is first turned into a property set by the provider and then saved
                    // as the current user's properties on this store.
                    var props = StoreProvider.CreateContentPath(BravazaAppContextFactory.AppContext.CurrentUser.Guid, contentPath);
                    StoreProvider.UpdateUserProperties(StoreGuid, BravazaAppContextFactory.AppContext.CurrentUser.Guid, props);
                    // Saves this object to the cache; a failed save throws before the commit, so
                    // nothing local is committed.
                    if (!LocalDB.Instance.AddOrUpdateStore(conn, this))
                    {
                        throw new UnableToUpdateStoreException();
                    }
                    LocalDB.Instance.CommitTransaction(conn);
                }
                // The returned store is built from the response of the participant call made
                // before the content path update.
                return CreateFromWSStore(wsStore);
            }

            finally
            {
                LocalDB.Instance.EndConnection(conn);
            }
        }

        public bool AddSecrets(string secretHash, Collection<StoreSecret> secrets)
        {
            return StoreProvider.AddSecrets(StoreGuid, secretHash, secrets);
        }

        /// <summary>
        /// Precondition: Secrets holds at least one entry for each key pair, in the same order, or
        /// the index lookup throws.
        /// </summary>
        public Collection<StoreSecret> CreateSecrets(byte[] secretKey)
        {
            int index = 0;
            var retVal = new Collection<StoreSecret>();

            foreach (var keyPair in KeyPairs)
            {
                // decrypt the secret returned from the server
                // with the private key of the current user
                var decryptedSecret = RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(Secrets[index]);

                // create a secure string of the hex encoded secret

                var stringSecret = ByteArrayToString(decryptedSecret);
                // The hex string of the decrypted secret is the password for the store's private
                // key container.
                var storeSecureKey = new SecureString();
                foreach (char c in stringSecret)
                {
                    storeSecureKey.AppendChar(c);
                }

                // Create public/private key pair using the secret for the store
                var asymmetricService = (RSACryptoService)AsymmetricFactory.GetAsymmetricService(keyPair.PrivateKey, storeSecureKey);

                // Creating the pkcs12 to later send to the server
                var userSecureKey = new SecureString();
                // Each byte of the key becomes one char of the password, so byte 0x41 becomes 'A'.
                foreach (var c in secretKey)
                {
                    userSecureKey.AppendChar(Convert.ToChar(c));
                }
                // The PKCS#12 is protected with the user's key, so a holder of that key can later
                // open the store's key pair.
                var pkcs12 = asymmetricService.GeneratePkcs12FromRawData(userSecureKey);

                // Create a temp rsaService from the key container
                var privateKeyRsaService = RSACryptoService.CreateFromKeyContainer(keyPair.PrivateKey, stringSecret);

                // Encrypt the secret with the public key
                var encryptedSecret = privateKeyRsaService.EncryptWithPublicKey(decryptedSecret);

                // Create secret used for the server
                retVal.Add(new StoreSecret(index, pkcs12, encryptedSecret, null));
                // The index kept in each StoreSecret lets JoinStore restore the key order.
                index++;
            }

            return retVal;
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte: {0x0A, 0xFF} gives "0aff"; an empty array
        /// gives "".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length*2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        public IStore RefreshFromServer()
        {
            // When the service is reachable the server copy is used; otherwise the cached local
            // copy is returned, which may be null.
            if (ConnectionMonitorFactory.ConnectionMonitor.ServiceAvailable)
            {
                return CreateFromWSStore(StoreProvider.GetStore(StoreGuid));
            }

            DBConnection conn = null;
            try
            {
                if (!LocalDB.Instance.CreateConnection(out conn, false))
                {
                    throw new UnableToCreateConnectionException();
                }
                return LocalDB.Instance.GetStore(conn, StoreGuid);
            }
            finally
            {
                LocalDB.Instance.EndConnection(conn);
            }
        }

        #region user properties

        public bool SetUserProperty(string propertyName, string value)
        {
            return StoreProvider.SetUserProperty(StoreGuid, propertyName, value);
        }

        /// <summary>
        /// With a dictionary the lookup is local and a missing key gives null; without one, each
        /// call asks the server.
        /// </summary>
        public string GetUserProperty(string propertyName, Dictionary<string, string> properties = null)
        {
            string retVal;
            if (properties != null)
            {
                retVal = properties.ContainsKey(propertyName) ? properties[propertyName] : null;
            }
            else
            {
                retVal = StoreProvider.GetUserProperty(StoreGuid, propertyName);
            }
            return retVal;
        }

        #endregion

        public void Delete(bool removeFromServer = false)
        {
            // Set before the local write so DeleteStore stores the record with the deleted flag.
            Deleted = true;
            DBConnection conn = null;
            try
            {
                if (!LocalDB.Instance.CreateConnection(out conn, true))
                {
                    throw new UnableToCreateConnectionException();
                }

                // The server removal runs before the local write, so a server failure leaves the
                // cache unchanged.
                if (removeFromServer)
                {
                    var watch = Stopwatch.StartNew();
                    StoreProvider.RemoveStore(StoreGuid);
                    watch.Stop();
                    // Reports the removal time in whole milliseconds, e.g. 1234.9 ms becomes 1234.
                    Analytics.NotifyEvent(ApplicationCategories.Sharing, "removeStore", (int)watch.Elapsed.TotalMilliseconds, "");
                }
                Log.DebugFormat("Persist store {0} with deleted set to true", StoreGuid);
                if (!LocalDB.Instance.DeleteStore(conn, this, true))
                {
                    throw new UnableToDeleteStoreException();
                }
                LocalDB.Instance.CommitTransaction(conn);

            }
            catch (Exceptions.FaultException e)
            {
                Log.Info("Was not able to remove the store on server: " + e.Message);
                // The server refused the removal, so the in-memory flag goes back to not deleted.
                Deleted = false;
                Analytics.NotifyException(e, false);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                Log.Warn("Communication failure when removing store", e);
                Deleted = false;
                Analytics.NotifyException(e, false);
            }
            catch (EsentException e)
            {
                // A cache failure after a successful server removal leaves Deleted true in memory.
                Log.Warn("Failed to update the store cache db with deleted mark: " + e.Message);
                Analytics.NotifyException(e, false);
            }
            catch (InvalidOperationException e)
            {
                Log.Warn("Failed to update the store cache db with deleted mark: " + e.Message);
            }
            finally
            {
                LocalDB.Instance.EndConnection(conn);
            }
        }

        /// <summary>
        /// With no dictionary given, it fetches all user properties once, so the two lookups below
        /// make no server calls.
        /// </summary>
        private string GetContentPathFromUserProps(Dictionary<string, string> properties = null)
        {
            try
            {
                if (properties == null)
                {
                    properties = StoreProvider.GetUserProperties(StoreGuid);
                }
                var encryptedUserSecretBase64 = GetUserProperty("userSecret", properties);
                
                // Without an encrypted user secret there is nothing to decrypt the path with, so
                // the path stays unknown.
                if (encryptedUserSecretBase64 == null)
                {
                    return null;
                }
                // Decrypt user secret with private key of the user
                var userSecret = RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(Convert.FromBase64String(encryptedUserSecretBase64));
                var contentPathBase64 = GetUserProperty("contentPath", properties);

                // Decrypt content path with user secret
                var decryptedContentPath = BravazaAppContextFactory.AppContext.SymmetricCryptService.Decrypt(Convert.FromBase64String(contentPathBase64), userSecret);

                // Convert the content path to string
                var retVal = Encoding.UTF8.GetString(decryptedContentPath);
                // Strips outer slashes and turns the rest into backslashes: "/docs/a/" becomes
                // "docs\a".
                return retVal.Trim('/').Replace('/', '\\');
            }
            catch (CryptographicException e)
            {
                // Log crypto error and throw the crypto exception as we then cannot decrypt the store
                Log.Warn("CryptographicException: Unable to retrieve store name from store " + StoreGuid, e);
                // Rethrown so CreateFromWSStore can catch it and leave the content path null.
                throw;
            }
        }

        #endregion
    }
}

// Stands in for the Bravaza StoreService v2: stores, their users, secrets and store-user
// properties, and the secrets of "share with anyone" by the hash of their key, kept in memory.
// Every change raises the store's version.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravaza.Providers.StoreService;

namespace BravazaServer
{
    public partial class BravazaServer
    {
        private readonly Dictionary<string, Store> _stores = new Dictionary<string, Store>();
        private readonly Dictionary<string, StoreSecret[]> _secrets = new Dictionary<string, StoreSecret[]>();
        private readonly HashSet<string> _usedSecrets = new HashSet<string>();

        private getStoresFullResponse getStoresFull(getStoresFullRequest request)
        {
            var userGuid = BySession(request.sessionId).User.guid;
            return new getStoresFullResponse(_stores.Values
                .Where(s => s.storeUsers.Any(u => u.storeUserGuid == userGuid))
                .Where(s => request.type == StoreType.ALL || s.type == request.type)
                .Where(s => request.storeGuids == null || request.storeGuids.Length == 0 || request.storeGuids.Contains(s.storeGuid))
                .ToArray());
        }

        private createStoreResponse createStore(createStoreRequest request)
        {
            BySession(request.sessionId);
            if (_stores.ContainsKey(request.store.storeGuid))
            {
                throw new Fault(2030, "Store already exists");
            }
            request.store.version = "1";
            _stores[request.store.storeGuid] = request.store;
            return new createStoreResponse(request.store);
        }

        private removeStoreResponse removeStore(removeStoreRequest request)
        {
            OwnedStore(request.sessionId, request.storeGuid);
            _stores.Remove(request.storeGuid);
            return new removeStoreResponse();
        }

        private addUsersResponse addUsers(addUsersRequest request)
        {
            var store = OwnedStore(request.sessionId, request.storeGuid);
            var added = request.storeUsers ?? new StoreUser[0];
            store.storeUsers = store.storeUsers.Where(u => added.All(a => a.storeUserGuid != u.storeUserGuid)).Concat(added).ToArray();
            return new addUsersResponse(Changed(store));
        }

        /// <summary>
        /// The owner removes anyone; a partaker only itself.
        /// </summary>
        private removeUsersResponse removeUsers(removeUsersRequest request)
        {
            var userGuid = BySession(request.sessionId).User.guid;
            var store = MemberStore(userGuid, request.storeGuid);
            var removed = request.userGuids ?? new string[0];
            if (!IsOwner(store, userGuid) && removed.Any(g => g != userGuid))
            {
                throw new Fault(3009, "Only the owner removes other users");
            }
            store.storeUsers = store.storeUsers.Where(u => !removed.Contains(u.storeUserGuid)).ToArray();
            return new removeUsersResponse(Changed(store));
        }

        /// <summary>
        /// Sets the given properties of the caller's own store user; others are kept.
        /// </summary>
        private changeStoreUserPropertiesResponse changeStoreUserProperties(changeStoreUserPropertiesRequest request)
        {
            var userGuid = BySession(request.sessionId).User.guid;
            if (request.userGuid != userGuid)
            {
                throw new Fault(3009, "Only the user changes its own properties");
            }
            var store = MemberStore(userGuid, request.storeGuid);
            var storeUser = store.storeUsers.First(u => u.storeUserGuid == userGuid);
            var given = request.properties ?? new Property[0];
            storeUser.properties = (storeUser.properties ?? new Property[0]).Where(p => given.All(g => g.key != p.key)).Concat(given).ToArray();
            return new changeStoreUserPropertiesResponse(Changed(store));
        }

        /// <summary>
        /// The owner leaves the store's secrets under the hash of a key; a hash in use is refused.
        /// </summary>
        private addSecretsResponse addSecrets(addSecretsRequest request)
        {
            OwnedStore(request.sessionId, request.storeGuid);
            if (request.secretHash == null || _secrets.ContainsKey(request.secretHash))
            {
                return new addSecretsResponse(false);
            }
            var secrets = request.secrets ?? new StoreSecret[0];
            foreach (var secret in secrets)
            {
                secret.storeGuid = request.storeGuid;
            }
            _secrets[request.secretHash] = secrets;
            return new addSecretsResponse(true);
        }

        private getSecretsResponse getSecrets(getSecretsRequest request)
        {
            BySession(request.sessionId);
            return new getSecretsResponse(UnusedSecrets(request.secretHash) ?? new StoreSecret[0]);
        }

        /// <summary>
        /// Adds the caller as a partaker with its secrets when the signature over the hash checks
        /// with the store's last key; the hash is used up then.
        /// </summary>
        private joinStoreResponse joinStore(joinStoreRequest request)
        {
            var userGuid = BySession(request.sessionId).User.guid;
            var secrets = UnusedSecrets(request.secretHash);
            Store store;
            if (secrets == null || secrets.Length == 0 || secrets[0].storeGuid != request.storeGuid || !_stores.TryGetValue(request.storeGuid, out store))
            {
                throw new Fault(1001, "Secret not found");
            }
            if (request.signature == null || !Keys.Verify(store.keyPairs.Last().publicKey, Encoding.UTF8.GetBytes(request.secretHash), request.signature))
            {
                throw new Fault(3000, "Signature does not match the store key");
            }
            _usedSecrets.Add(request.secretHash);
            var storeUser = new StoreUser { storeUserGuid = userGuid, type = StoreUserType.PARTAKER, secrets = request.secrets };
            store.storeUsers = store.storeUsers.Where(u => u.storeUserGuid != userGuid).Concat(new[] { storeUser }).ToArray();
            return new joinStoreResponse(Changed(store));
        }

        /// <summary>
        /// The secrets under the hash, or null; a used hash is fault 3019.
        /// </summary>
        private StoreSecret[] UnusedSecrets(string secretHash)
        {
            StoreSecret[] secrets;
            if (secretHash == null || !_secrets.TryGetValue(secretHash, out secrets))
            {
                return null;
            }
            if (_usedSecrets.Contains(secretHash))
            {
                throw new Fault(3019, "Secret already used");
            }
            return secrets;
        }

        private Store OwnedStore(string sessionId, string storeGuid)
        {
            var userGuid = BySession(sessionId).User.guid;
            var store = MemberStore(userGuid, storeGuid);
            if (!IsOwner(store, userGuid))
            {
                throw new Fault(3009, "Only the owner changes the store");
            }
            return store;
        }

        private Store MemberStore(string userGuid, string storeGuid)
        {
            Store store;
            if (storeGuid == null || !_stores.TryGetValue(storeGuid, out store) || store.storeUsers.All(u => u.storeUserGuid != userGuid))
            {
                throw new Fault(1001, "Store not found");
            }
            return store;
        }

        private static bool IsOwner(Store store, string userGuid)
        {
            return store.storeUsers.Any(u => u.storeUserGuid == userGuid && u.type == StoreUserType.OWNER);
        }

        private static Store Changed(Store store)
        {
            store.version = (long.Parse(store.version) + 1).ToString();
            return store;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Bravaza.Common;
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

        /// <summary>
        /// The client; its endpoint address may be changed before the first call.
        /// </summary>
        internal StoreService_v2_0Client Client
        {
            get { return _client; }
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
        /// Needs the store key pair and the users' secrets made with RSACryptoService, which is
        /// not there yet.
        /// </summary>
        public StoreService.Store CreateSharedStore(BravazaGuid storeGuid, BravazaGuid creatorGuid, IEnumerable<IUser> participants)
        {
            throw new NotImplementedException("Creating a shared store waits on RSACryptoService");
        }

        public StoreService.Store AddAndRemoveUsers(BravazaGuid storeGuid, HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids)
        {
            if (newParticipants != null && newParticipants.Count > 0)
            {
                // The new users' secrets are encrypted with their certificates by RSACryptoService.
                throw new NotImplementedException("Adding users waits on RSACryptoService");
            }
            if (removedParticipantGuids != null && removedParticipantGuids.Count > 0)
            {
                return WithUserProperties(_client.removeUsers(SessionId, storeGuid.ToString(), removedParticipantGuids.ToArray()));
            }
            return GetStore(storeGuid);
        }

        /// <summary>
        /// Needs the user's public key service from RSACryptoService, which is not there yet.
        /// </summary>
        public Dictionary<string, string> CreateContentPath(BravazaGuid userGuid, string contentPath)
        {
            throw new NotImplementedException("Encrypting the content path waits on RSACryptoService");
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

        public void Close()
        {
            UserProvider.Close(_client);
        }

        /// <summary>
        /// Store.CreateFromWSStore reads a store's properties as the current user's store-user
        /// properties (user secret and content path), so those are put there.
        /// </summary>
        private StoreService.Store WithUserProperties(StoreService.Store store)
        {
            var storeUser = store.storeUsers == null ? null : store.storeUsers.FirstOrDefault(u => u.storeUserGuid == SessionUserGuid);
            store.properties = storeUser == null ? null : storeUser.properties;
            return store;
        }
    }
}

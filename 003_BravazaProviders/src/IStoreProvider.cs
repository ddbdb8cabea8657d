using System.Collections.Generic;
using System.Collections.ObjectModel;
using Bravaza.Common;
using Bravaza.Model.UserContact;

namespace Bravaza.Providers
{
    /// <summary>
    /// The store operations of the store service as Store uses them; a test may give Store another
    /// implementation.
    /// </summary>
    public interface IStoreProvider
    {
        StoreService.Store CreateSharedStore(BravazaGuid storeGuid, BravazaGuid creatorGuid, IEnumerable<IUser> participants);

        /// <summary>
        /// Null or empty sets change nothing; the current store is returned all the same.
        /// </summary>
        StoreService.Store AddAndRemoveUsers(BravazaGuid storeGuid, HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids);

        Dictionary<string, string> CreateContentPath(BravazaGuid userGuid, string contentPath);

        void UpdateUserProperties(BravazaGuid storeGuid, BravazaGuid userGuid, Dictionary<string, string> properties);

        /// <summary>
        /// Null when the store is gone or not shared with the current user.
        /// </summary>
        StoreService.Store GetStore(BravazaGuid storeGuid);

        bool SetUserProperty(BravazaGuid storeGuid, string name, string value);

        string GetUserProperty(BravazaGuid storeGuid, string name);

        Dictionary<string, string> GetUserProperties(BravazaGuid storeGuid);

        void RemoveStore(BravazaGuid storeGuid);

        /// <summary>
        /// False when the secret hash is taken already.
        /// </summary>
        bool AddSecrets(BravazaGuid storeGuid, string secretHash, IEnumerable<StoreSecret> secrets);

        /// <summary>
        /// The secrets left under the hash, each naming its store.
        /// </summary>
        Collection<StoreSecret> GetSecrets(string secretHash);

        /// <summary>
        /// Joins the current user to the store with the store's secrets, which are encrypted for
        /// the user; the signature proves that the user holds the key behind the hash.
        /// </summary>
        StoreService.Store JoinStore(BravazaGuid storeGuid, string secretHash, byte[] signature, IEnumerable<byte[]> secrets);
    }
}

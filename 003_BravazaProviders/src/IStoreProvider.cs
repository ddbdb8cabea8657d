using System.Collections.Generic;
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
    }
}

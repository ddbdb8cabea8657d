using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Bravaza.Common;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using Bravaza.Model.Filesystem;
using System.Collections;


namespace Bravaza
{
    /// <summary>
    /// Shared is the default value of StoreType.
    /// </summary>
    public enum StoreType
    {
        Shared,
        Personal
    }

    public enum StoreUserType
    {
        /// <summary>
        /// Owner comes first, so it is the default value of StoreUserType, which the StoreUser
        /// serializer constructor also uses.
        /// </summary>
        Owner,
        Partaker
    }

    /// <summary>
    /// Store is just basic data means there will be nothing in it that
    /// change the data or load additional data.
    /// Use StoreServices for advanced operations.
    /// </summary>
    public interface IStore
    {
        /// <summary>
        /// KeyPairs, StoreUsers and Secrets have getters only. Their contents change through the
        /// returned collections or the methods below.
        /// </summary>
        List<KeyPair> KeyPairs { get; }
        Collection<StoreUser> StoreUsers { get; }
        StoreType Type { get; }       
        long Version { get; set; }
        string ContentPath { get; set; }
        bool IsMine { get; }
        BravazaGuid OwnerGuid { get; }
        bool Deleted { get; set; }
        bool Valid { get; set; }

        /// <summary>
        /// A list of secrets byte arrays
        /// </summary>
        IList<byte[]> Secrets { get; }
        BravazaGuid StoreGuid { get; set;}

        /// <summary>
        /// Returns an IStore instead of changing nothing, so callers should use the returned store.
        /// </summary>
        IStore Update(HashSet<IUser> newParticipants, HashSet<string> removedParticipantGuids, string contentPath);
        bool SetUserProperty(string propertyName, string value);
        string GetUserProperty(string propertyName, Dictionary<string, string> props = null);
        
        /// <summary>
        /// removeFromServer defaults to false, so callers must pass true explicitly.
        /// </summary>
        void Delete(bool removeFromServer = false);
        IStore RefreshFromServer();

        /// <summary>
        /// Add secrets from a store user
        /// </summary>
        /// <param name="secret">when not NULL use it to decrypt the secrets</param>
        /// <param name="secrets">Secrets to add</param>
        /// <returns>True, no Secret collision</returns>
        bool AddSecrets(string secret, Collection<StoreSecret> secrets);

        /// <summary>
        /// Create a collection of encrypted secret contracts
        /// </summary>
        /// <param name="secretKey">The key for encryption of the Secrets</param>
        Collection<StoreSecret> CreateSecrets(byte[] secretKey);
    }
}

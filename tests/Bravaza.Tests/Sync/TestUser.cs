using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Security;
using System.Security.Cryptography;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Bravaza.Services.Configuration;
using Bravaza.Tests.Database;
using Xunit;

namespace Bravaza.Tests.Sync
{
    [CollectionDefinition("Sync", DisableParallelization = true)]
    public class SyncCollection
    {
    }

    /// <summary>
    /// A user for the FileCrypt tests, who needs no server: a private key, an own store whose
    /// secret is encrypted for that key, and the stores the user knows.
    /// </summary>
    internal class TestUser : IUser
    {
        private static readonly RSACryptoService Key = NewKey();

        public TestUser()
        {
            RSACryptoService.PrivateKeyAsymmetricService = Key;
            OwnStore = NewStore();
            Stores[OwnStore.StoreGuid] = OwnStore;
            BravazaAppContextFactory.AppContext = new TestAppContext { CurrentUser = this };
        }

        public Dictionary<BravazaGuid, IStore> Stores { get; } = new Dictionary<BravazaGuid, IStore>();

        /// <summary>
        /// A store with one random secret, encrypted for the key given or the user's own.
        /// </summary>
        public static IStore NewStore(BravazaGuid guid = null, IAsymmetricCryptService key = null)
        {
            var secret = new byte[32];
            new RNGCryptoServiceProvider().GetBytes(secret);
            return new TestStore
            {
                StoreGuid = guid ?? new BravazaGuid(), Type = StoreType.Personal, KeyPairs = new List<KeyPair> { new KeyPair(null, new byte[0]) },
                Secrets = new List<byte[]> { (key ?? Key).EncryptWithPublicKey(secret) }
            };
        }

        public static RSACryptoService NewKey()
        {
            return RSACryptoService.CreateFromKeyContainer(RSACryptoService.CreateKeyContainer("CN=sync test", "pw"), "pw");
        }

        public IStore GetStore(BravazaGuid storeGuid, bool forceFetchFromServer = false)
        {
            IStore store;
            if (storeGuid != null && Stores.TryGetValue(storeGuid, out store))
            {
                return store;
            }
            throw new StoreNotFoundException(storeGuid);
        }

        public IStore OwnStore { get; private set; }
        public BravazaGuid Guid { get; } = new BravazaGuid();
        public string Name { get { return "Sync Test"; } }
        public string FirstName { get { return "Sync"; } }
        public string LastName { get { return "Test"; } }
        public string EncryptedWithPassword { get { return null; } }
        public string EncryptedWithAnswer { get { return null; } }
        public string SecretQuestion { get { return null; } }
        public string Certificate { get { return null; } }
        public string Csr { get { return null; } }
        public void Reconnect() { throw new NotSupportedException(); }
        public void Logout() { throw new NotSupportedException(); }
        public bool HasEmailAddress(MailAddress address, bool refresh = false) { throw new NotSupportedException(); }
        public void AddEmailAlias(MailAddress address) { throw new NotSupportedException(); }
        public void AddStore(IStore shareStore) { Stores[shareStore.StoreGuid] = shareStore; }
        public void RemoveStore(BravazaGuid storeGuid, bool removeFromServer = false) { Stores.Remove(storeGuid); }
        public bool HasSecretQuestion() { return false; }
        public string GetSecretQuestion() { return null; }
        public void EnablePasswordRecovery(string secretQuestion, SecureString password, SecureString secretAnswer) { throw new NotSupportedException(); }
    }

    internal class TestAppContext : IBravazaAppContext
    {
        public IUser CurrentUser { get; set; }
        public IBravazaConfiguration Configuration { get; set; }
        public string SessionId { get; set; }
        public long SessionHash { get; set; }
        public byte[] SessionKey { get; set; }
        public IAnalyticsClient Analytics { get { return null; } }
        public ISymmetricCryptService SymmetricCryptService { get; set; }
        public IUserFactory UserFactory { get { return null; } }
        public ILocalFileSystemProvider LocalFsProvider { get; set; }
        public DirectoryInfo BravazaPath { get; set; }
        public DirectoryInfo BravazaPathSafe { get { return BravazaPath; } }
        public string DeviceId { get; set; }
        public void Dispose() { }
    }
}

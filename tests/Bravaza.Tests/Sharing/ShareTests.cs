using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Tests.Services;
using Bravaza.Tests.Users;
using Xunit;

namespace Bravaza.Tests.Sharing
{
    /// <summary>
    /// The share jobs of two or three users on the stand-in server, each a run of the program as
    /// the user tests have it.
    /// </summary>
    [Collection("AppData")]
    public class ShareTests : TempAppData
    {
        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// The steps of MainWindow.JoinStoreClick for the typed key.
        /// </summary>
        private static Store Join(string receivedKey)
        {
            string secret = receivedKey.Replace(" ", String.Empty).Trim().ToLower();
            var key = Encoding.ASCII.GetBytes(secret);
            var saltString = Convert.ToBase64String(SHA1.Create().ComputeHash(key));
            var storeSecrets = Store.GetSecrets(saltString);
            Assert.NotEmpty(storeSecrets);
            var cryptoService = RSACryptoService.CreateFromKeyContainer(storeSecrets.Last().KeyContainer, secret);
            var signature = cryptoService.Sign(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(saltString)));
            return Store.JoinStore(storeSecrets[0].StoreGuid, secret, key, signature, storeSecrets);
        }

        [Fact]
        public void AStoreSharedWithAnyoneIsJoinedWithItsKeyOnce()
        {
            UserTests.Run(() =>
            {
                UserTests.SignUp("olga@example.com");
                UserTests.SignUp("pete@example.com");
                UserTests.SignUp("quin@example.com");
                UserTests.SignIn("olga@example.com");
                var store = Store.Create(new IUser[0], new BravazaGuid());
                Context.CurrentUser.AddStore(store);

                // MainWindow.ShareWithAnyoneClick, for a key typed with spaces and capitals.
                string secret = "Abcd Efgh Ijkl Mnop".Replace(" ", String.Empty).Trim().ToLower();
                var salt = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(secret)));
                Assert.True(store.AddSecrets(salt, store.CreateSecrets(Encoding.ASCII.GetBytes(secret))));
                Assert.False(store.AddSecrets(salt, store.CreateSecrets(Encoding.ASCII.GetBytes(secret))));

                UserTests.SignIn("pete@example.com");
                Assert.Empty(Store.GetSecrets(Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("guessed")))));
                var joined = Join("ABCD EFGH IJKL MNOP");
                Assert.Equal(store.StoreGuid, joined.StoreGuid);
                Assert.Equal(store.OwnerGuid, joined.OwnerGuid);
                Assert.Single(Context.CurrentUser.GetStore(store.StoreGuid).CreateSecrets(new byte[] { 7 }));

                UserTests.SignIn("quin@example.com");
                Assert.Equal(3019, Assert.Throws<FaultException>(() => Join("abcdefghijklmnop")).Code);
            });
        }
    }
}

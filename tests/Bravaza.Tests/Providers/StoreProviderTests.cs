using System.Collections.Generic;
using System.Linq;
using Bravaza.Common;
using Bravaza.Providers;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Providers
{
    using Store = Bravaza.Providers.StoreService.Store;
    using StoreType = Bravaza.Providers.StoreService.StoreType;
    using StoreUser = Bravaza.Providers.StoreService.StoreUser;
    using StoreUserType = Bravaza.Providers.StoreService.StoreUserType;

    [Collection("Bravaza server")]
    public class StoreProviderTests
    {
        [Fact]
        public void ASharedStoreComesBackWithItsUsersAndAHigherVersionAfterEachChange()
        {
            var server = StandIn.Server;
            var owner = StandIn.SignUp("carl@example.com", "hash-1", new byte[] { 1 });
            var partaker = StandIn.SignUp("dora@example.com", "hash-1", new byte[] { 1 });
            UserProvider.Instance.PasswordLogin("carl@example.com", "hash-1", "device-1", "Windows");
            var storeGuid = new BravazaGuid();
            StoreProvider.Instance.Client.createStore(LoginSession.Instance.SessionId, new Store
            {
                storeGuid = storeGuid.ToString(),
                type = StoreType.SHARED,
                storeUsers = new[]
                {
                    new StoreUser { storeUserGuid = owner.guid, type = StoreUserType.OWNER },
                    new StoreUser { storeUserGuid = partaker.guid, type = StoreUserType.PARTAKER }
                }
            });

            var created = StoreProvider.Instance.GetStore(storeGuid);
            Assert.Equal(new[] { owner.guid, partaker.guid }, created.storeUsers.Select(u => u.storeUserGuid));

            Assert.True(StoreProvider.Instance.SetUserProperty(storeGuid, "contentPath", "path"));
            var changed = StoreProvider.Instance.GetStore(storeGuid);
            Assert.True(long.Parse(changed.version) > long.Parse(created.version));
            Assert.Equal("path", StoreProvider.Instance.GetUserProperty(storeGuid, "contentPath"));

            var left = StoreProvider.Instance.AddAndRemoveUsers(storeGuid, null, new HashSet<string> { partaker.guid });
            Assert.Equal(new[] { owner.guid }, left.storeUsers.Select(u => u.storeUserGuid));
            Assert.True(long.Parse(left.version) > long.Parse(changed.version));
        }

        [Fact]
        public void AMissingStoreIsNull()
        {
            var server = StandIn.Server;
            StandIn.SignUp("eve@example.com", "hash-1", new byte[] { 1 });
            UserProvider.Instance.PasswordLogin("eve@example.com", "hash-1", "device-1", "Windows");

            Assert.Null(StoreProvider.Instance.GetStore(new BravazaGuid()));
        }
    }
}

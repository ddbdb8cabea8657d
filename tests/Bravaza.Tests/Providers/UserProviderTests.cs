using Bravaza.Model.Exceptions;
using Bravaza.Providers;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Providers
{
    [Collection("Bravaza server")]
    public class UserProviderTests
    {
        [Fact]
        public void SigningInGivesASessionAndTheUsersKeyAlsoAfterTheKeyIsUploadedAgain()
        {
            var server = StandIn.Server;
            StandIn.SignUp("ann@example.com", "hash-1", new byte[] { 1, 2, 3 });

            var login = UserProvider.Instance.PasswordLogin("ann@example.com", "hash-1", "device-1", "Windows");
            Assert.False(string.IsNullOrEmpty(login.sessionId));
            Assert.Equal(new byte[] { 1, 2, 3 }, login.privateKey);
            Assert.Equal(login.sessionId, LoginSession.Instance.SessionId);

            UserProvider.Instance.UploadEncryptedKey(new byte[] { 4, 5 }, "hash-2", LoginSession.Instance.SessionId);
            Assert.Equal(new byte[] { 4, 5 }, UserProvider.Instance.PasswordLogin("ann@example.com", "hash-2", "device-1", "Windows").privateKey);
        }

        [Fact]
        public void AWrongPasswordAndAnUnknownUserComeBackAsFaultsWithTheirCodes()
        {
            var server = StandIn.Server;
            StandIn.SignUp("bob@example.com", "hash-1", new byte[] { 1 });

            var wrongPassword = Assert.Throws<FaultException>(() => UserProvider.Instance.PasswordLogin("bob@example.com", "hash-x", "device-1", "Windows"));
            Assert.Equal(FaultException.SecurityException, wrongPassword.Code);
            var unknownUser = Assert.Throws<FaultException>(() => UserProvider.Instance.PasswordLogin("nobody@example.com", "hash-1", "device-1", "Windows"));
            Assert.Equal(FaultException.NotFoundException, unknownUser.Code);
        }
    }
}

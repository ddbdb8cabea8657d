using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Bravaza.Model.Exceptions;
using Bravaza.Providers;
using Bravaza.Providers.UserService;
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

        [Fact]
        public void AConnectionTheServerDropsComesBackAsACommunicationException()
        {
            var dropping = new TcpListener(IPAddress.Loopback, 0);
            dropping.Start();
            var drop = Task.Run(() =>
            {
                using (var socket = dropping.AcceptSocket())
                {
                    socket.Receive(new byte[16]);
                }
            });
            var address = new System.ServiceModel.EndpointAddress("http://127.0.0.1:" + ((IPEndPoint)dropping.LocalEndpoint).Port + "/UserService");
            var client = ServiceClient.Create("UserService_v4_0", (binding, unused) => new UserService_v4_0Client(binding, address));

            Assert.Throws<System.ServiceModel.CommunicationException>(() => client.passwordLogin("ann@example.com", "hash-1", "device-1", "Windows"));
            drop.Wait();
            dropping.Stop();
        }
    }
}

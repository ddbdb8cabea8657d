using System;
using System.IO;
using System.ServiceModel;
using Bravaza.Providers;
using Bravaza.Providers.UserService;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Bravaza.Tests.Providers
{
    /// <summary>
    /// One stand-in server for the test run, on a free loopback port (the one the run's
    /// configuration names, if any), with the providers pointed at it.
    /// </summary>
    internal static class StandIn
    {
        private static BravazaServer.BravazaServer _server;

        public static BravazaServer.BravazaServer Server
        {
            get
            {
                if (_server == null)
                {
                    _server = new BravazaServer.BravazaServer((int?)AppDomain.CurrentDomain.GetData("port") ?? 0);
                    _server.Start();
                    UserProvider.Instance.Client.Endpoint.Address = new EndpointAddress(_server.BaseAddress + "UserService");
                    StoreProvider.Instance.Client.Endpoint.Address = new EndpointAddress(_server.BaseAddress + "StoreService");
                }
                return _server;
            }
        }

        /// <summary>
        /// Makes an account with a certificate request of a new key and returns the user.
        /// </summary>
        public static User SignUp(string email, string passwordHash, byte[] privateKey)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var keys = generator.GenerateKeyPair();
            var csr = new StringWriter();
            new PemWriter(csr).WriteObject(new Pkcs10CertificationRequest("SHA256WITHRSA", new X509Name("CN=" + email), keys.Public, null, keys.Private));

            var user = new User { email = email, firstName = "First", lastName = "Last" };
            return UserProvider.Instance.CreateCustomer(null, user, privateKey, passwordHash, csr.ToString(), false, null).users[0];
        }
    }
}

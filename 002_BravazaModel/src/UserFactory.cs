using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml;
using Bravaza.Common;
using Bravaza.Model.Exceptions;
using Bravaza.Model.UserContact;
using Bravaza.Providers;
using Bravaza.Providers.UserService;
using Bravaza.Services;
using Bravaza.Services.Configuration;
using log4net;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using WsCustomer = Bravaza.Providers.UserService.Customer;
using WsUser = Bravaza.Providers.UserService.User;

namespace Bravaza.Model
{
    /// <summary>
    /// Finds and creates users through the user service. The program has one factory, Instance;
    /// the public keys of the users it finds are kept in its cache and in the device
    /// configuration.
    /// </summary>
    public class UserFactory : IUserFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(UserFactory));
        private static readonly UserFactory _instance = new UserFactory();
        private Dictionary<BravazaGuid, string> _publicKeyCache = new Dictionary<BravazaGuid, string>();

        public static UserFactory Instance
        {
            get { return _instance; }
        }

        public Dictionary<BravazaGuid, string> PublicKeyCache
        {
            set { _publicKeyCache = value; }
        }

        /// <summary>
        /// The hash of a password that the user service keeps: Base64 of the SHA-256 of its UTF-8
        /// bytes.
        /// </summary>
        public static string PasswordHash(SecureString password)
        {
            return Convert.ToBase64String(AnswerHash(password));
        }

        /// <summary>
        /// The SHA-256 of the UTF-8 bytes of an answer to the secret question.
        /// </summary>
        internal static byte[] AnswerHash(SecureString answer)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(answer.GetBytes());
            }
        }

        public IUser GetUser(BravazaGuid userGuid)
        {
            return GetUserByGuid(userGuid);
        }

        public IUser GetUserByGuid(BravazaGuid guid)
        {
            return Found(UserProvider.Instance.GetUser(guid.ToString()));
        }

        /// <exception cref="Exceptions.FaultException">when no user has the address</exception>
        public IUser GetUserByEmail(string email)
        {
            var found = UserProvider.Instance.FindUser(new UserFilter { email = email, filter = Filter.EXACT });
            if (found == null || found.Length == 0)
            {
                throw new Exceptions.FaultException(Exceptions.FaultException.NotFoundException, "No user has the e-mail address " + email);
            }
            return Found(found[0]);
        }

        /// <summary>
        /// Null when the server resolves no customer for the address.
        /// </summary>
        /// <exception cref="Exceptions.FaultException">2001 for an invalid address, 3004 when it
        /// is registered, 3014 when its registration awaits verification</exception>
        public ICustomer CheckAndResolveCustomer(string email)
        {
            var resolved = UserProvider.Instance.CheckAndResolveCustomer(email);
            return resolved.customer == null ? null : new Customer(resolved.customer);
        }

        public bool CheckInvitationCode(string invitationCode)
        {
            return UserProvider.Instance.CheckAuthorizationCode(invitationCode).valid;
        }

        public void CachePublicKey(BravazaGuid guid, string publicKeyPem)
        {
            _publicKeyCache[guid] = publicKeyPem;
            BravazaConfiguration.StorePublicKeys(_publicKeyCache);
        }

        /// <summary>
        /// Nothing calls this.
        /// </summary>
        public XmlNode GetPublicKey(BravazaGuid userguid)
        {
            throw new NotSupportedException("Use the user's Certificate");
        }

        /// <summary>
        /// Nothing calls this.
        /// </summary>
        public string GetCertificate(string username, byte[] privKey, SecureString password)
        {
            throw new NotSupportedException("Use the user's Certificate");
        }

        /// <summary>
        /// Makes the user's key pair as a PKCS#12 under the password, has the server create the
        /// account and certify the key, keeps certificate, PKCS#12 and request in the application
        /// data folder and makes the user's configuration files. When an answer to the secret
        /// question is given, the user is signed in and the key is uploaded under the answer too.
        /// </summary>
        public void CreateUser(ICustomer customer, string username, SecureString password, string firstName, string lastName,
            string secretQuestion, SecureString secretAnswer, string authorizationCode, out IBravazaConfiguration configuration, out byte[] privateKey)
        {
            privateKey = RSACryptoService.CreateKeyContainer("CN=" + username, password.Unwrap());
            var csr = CertificateRequest(privateKey, password, username);
            var wsUser = new WsUser { email = username, firstName = firstName, lastName = lastName };
            var wsCustomer = customer is Customer ? ((Customer)customer).WsCustomer : null;
            var created = UserProvider.Instance.CreateCustomer(wsCustomer, wsUser, privateKey, PasswordHash(password), csr, true, authorizationCode);
            var certificate = created.users.First(u => string.Equals(u.email, username, StringComparison.OrdinalIgnoreCase)).certificate;
            RSACryptoService.StoreCertificate(BravazaConfiguration.GetAppDataDir(), certificate, privateKey, csr, username);
            configuration = BravazaConfiguration.CreateNewUserConfigFile(username) ?? BravazaConfiguration.GetUserConfig(username);
            Log.InfoFormat("Created user {0}", username);

            if (!secretAnswer.IsNullOrEmpty())
            {
                User.PerformLogin(username, password);
                BravazaAppContextFactory.AppContext.CurrentUser.EnablePasswordRecovery(secretQuestion, password, secretAnswer);
            }
        }

        private IUser Found(WsUser wsUser)
        {
            var user = new User(wsUser);
            CachePublicKey(user.Guid, user.Certificate);
            return user;
        }

        /// <summary>
        /// A PEM certificate request for the key in the PKCS#12, with the user as subject.
        /// </summary>
        private static string CertificateRequest(byte[] pkcs12, SecureString password, string username)
        {
            var store = new Pkcs12StoreBuilder().Build();
            store.Load(new MemoryStream(pkcs12), password.Unwrap().ToCharArray());
            var alias = store.Aliases.First(store.IsKeyEntry);
            var request = new Pkcs10CertificationRequest("SHA256WITHRSA", new X509Name("CN=" + username),
                store.GetCertificate(alias).Certificate.GetPublicKey(), null, store.GetKey(alias).Key);
            var pem = new StringWriter();
            new PemWriter(pem).WriteObject(request);
            return pem.ToString();
        }
    }
}

/*
 * Wraps one WCF client of the user service behind a lazily created shared instance, passing each
 * call straight through to it. PasswordLogin stores the returned session id and private key with
 * LoginSession.Create. Later calls such as Logout, GetUser, FindUser, UpdateUser and
 * UpdateRecoveryKey read that id back through SessionId, so login has to come first. The customer,
 * authorization code, secret question and temporary key calls send no session. Close shuts down
 * the shared client.
 */
using System.ServiceModel;
using Bravaza.Providers.UserService;
using Bravaza.Services;

namespace Bravaza.Providers
{
    /// <summary>
    /// The one client of the user service, made from the UserService_v4_0 endpoint in the
    /// application configuration. Calls after login use the session of LoginSession.
    /// </summary>
    public class UserProvider
    {
        private static UserProvider _instance;
        /// <summary>
        /// Built once per UserProvider from the named configuration endpoint, with the factory
        /// turning binding and address into the typed client. Close does not replace it, so any
        /// later call goes through the same closed object.
        /// </summary>
        private readonly UserService_v4_0Client _client = ServiceClient.Create("UserService_v4_0", (binding, address) => new UserService_v4_0Client(binding, address));

        public static UserProvider Instance
        {
            // The instance is created on first access, and every later access returns that same
            // object and its client.
            get { return _instance ?? (_instance = new UserProvider()); }
        }

        private static string SessionId
        {
            // Read again on each call, so a call always sends whichever session LoginSession holds
            // at that moment.
            get { return LoginSession.Instance.SessionId; }
        }

        /// <summary>
        /// Signs in with e-mail and password hash and makes the result the current LoginSession.
        /// </summary>
        public PasswordLoginResult PasswordLogin(string email, string passwordHash, string deviceId, string deviceType)
        {
            var result = _client.passwordLogin(email, passwordHash, deviceId, deviceType);
            // The session is stored before returning, so the next call already uses it. If
            // passwordLogin throws, this line never runs and the previous session stays in place.
            LoginSession.Create(result.sessionId, result.privateKey);
            return result;
        }

        public void Logout()
        {
            _client.logout(SessionId);
        }

        public User GetSessionUser()
        {
            return _client.getSessionUser(SessionId);
        }

        public User GetUser(string guid)
        {
            return _client.getUser(SessionId, guid);
        }

        public User[] FindUser(UserFilter userFilter)
        {
            return _client.findUser(SessionId, userFilter);
        }

        public void UpdateUser(User user)
        {
            _client.updateUser(SessionId, user);
        }

        public ResolvedCustomer CheckAndResolveCustomer(string email)
        {
            return _client.checkAndResolveCustomer(email);
        }

        public CheckedAuthorizationCode CheckAuthorizationCode(string token)
        {
            return _client.checkAuthorizationCode(token);
        }

        public Customer CreateCustomer(Customer customer, User user, byte[] privateKey, string passwordHash, string csr, bool sendEmail, string token)
        {
            return _client.createCustomer(customer, user, privateKey, passwordHash, csr, sendEmail, token);
        }

        public SecretQuestionResult GetSecretQuestion(string email, bool initiatePasswordRecovery)
        {
            return _client.getSecretQuestion(email, initiatePasswordRecovery);
        }

        public ConfirmTemporaryKeyResult ConfirmTemporaryKey(string email, string temporaryKey)
        {
            return _client.confirmTemporaryKey(email, temporaryKey);
        }

        public void RemoveTemporaryKey(string email)
        {
            _client.removeTemporaryKey(email);
        }

        public void UpdateRecoveryKey(byte[] recoveryKey, string secretQuestion, byte[] answerHash)
        {
            _client.updateRecoveryKey(SessionId, recoveryKey, secretQuestion, answerHash);
        }

        /// <summary>
        /// Uploads the password-protected private key with the hash of that password.
        /// </summary>
        public void UploadEncryptedKey(byte[] encryptedKey, string passwordHash, string sessionId)
        {
            // The session id comes from the caller rather than from LoginSession, so the key can
            // be uploaded for a session that is not the current one.
            _client.updatePrivateKey(sessionId, encryptedKey, passwordHash);
        }

        public void Close()
        {
            Close(_client);
        }

        /// <summary>
        /// Closes a client, or aborts it when it is faulted and cannot close.
        /// </summary>
        internal static void Close(ICommunicationObject client)
        {
            // Calling Close on a faulted channel throws, so a faulted channel is aborted instead.
            // That drops it at once without the graceful shutdown.
            if (client.State == CommunicationState.Faulted)
            {
                client.Abort();
            }
            else
            {
                client.Close();
            }
        }
    }
}

// Stands in for the Bravaza UserService v4: accounts, sessions, password login, key upload and
// password recovery, kept in memory. Only the operations the program reaches are served.
using System;
using System.Collections.Generic;
using System.Linq;
using Bravaza.Common;
using Bravaza.Providers.UserService;
using WsStore = Bravaza.Providers.StoreService.Store;
using WsStoreType = Bravaza.Providers.StoreService.StoreType;
using WsStoreUser = Bravaza.Providers.StoreService.StoreUser;
using WsStoreUserType = Bravaza.Providers.StoreService.StoreUserType;

namespace BravazaServer
{
    public partial class BravazaServer
    {
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly Random _random = new Random();

        private passwordLoginResponse passwordLogin(passwordLogin request)
        {
            var account = ByEmail(request.email);
            if (account.PasswordHash != request.passwordHash)
            {
                throw new Fault(3000, "Wrong user name or password");
            }
            return new passwordLoginResponse(new PasswordLoginResult { sessionId = NewSession(account), privateKey = account.PrivateKey });
        }

        private logoutResponse logout(logout request)
        {
            _sessions.Remove(request.sessionId);
            return new logoutResponse();
        }

        private getSessionUserResponse getSessionUser(getSessionUser request)
        {
            return new getSessionUserResponse(BySession(request.sessionId).User);
        }

        private getUserResponse getUser(getUser request)
        {
            BySession(request.sessionId);
            Account account;
            if (!_accounts.TryGetValue(request.guid, out account))
            {
                throw new Fault(1001, "User not found");
            }
            return new getUserResponse(account.User);
        }

        private findUserResponse findUser(findUser request)
        {
            BySession(request.sessionId);
            var wanted = request.userFilter.email.ToLowerInvariant();
            Func<string, bool> matches =
                request.userFilter.filter == Filter.EXACT ? (Func<string, bool>)(e => e == wanted) :
                request.userFilter.filter == Filter.BEGINS ? (Func<string, bool>)(e => e.StartsWith(wanted)) :
                request.userFilter.filter == Filter.ENDS ? (Func<string, bool>)(e => e.EndsWith(wanted)) :
                e => e.Contains(wanted);
            return new findUserResponse(_accounts.Values.Where(a => Emails(a).Any(matches)).Select(a => a.User).ToArray());
        }

        private updateUserResponse updateUser(updateUser request)
        {
            var user = BySession(request.sessionId).User;
            user.firstName = request.user.firstName;
            user.lastName = request.user.lastName;
            user.contactInfos = request.user.contactInfos;
            return new updateUserResponse();
        }

        private checkAndResolveCustomerResponse checkAndResolveCustomer(checkAndResolveCustomer request)
        {
            if (request.email == null || !request.email.Contains("@"))
            {
                throw new Fault(2001, "Invalid email");
            }
            if (FindByEmail(request.email) != null)
            {
                throw new Fault(3004, "Email already registered");
            }
            return new checkAndResolveCustomerResponse(new ResolvedCustomer());
        }

        private checkAuthorizationCodeResponse checkAuthorizationCode(checkAuthorizationCode request)
        {
            return new checkAuthorizationCodeResponse(new CheckedAuthorizationCode { valid = AuthorizationCodes.Contains(request.token) });
        }

        /// <summary>
        /// Makes the account, certifies its request and gives it its PERSONAL store, whose key pair
        /// is protected by the hex of a secret that is encrypted for the user.
        /// </summary>
        private createCustomerResponse createCustomer(createCustomer request)
        {
            if (FindByEmail(request.user.email) != null)
            {
                throw new Fault(3004, "Email already registered");
            }
            var user = request.user;
            user.guid = new BravazaGuid().ToString();
            user.csr = request.csr;
            user.certificate = Keys.SignRequest(request.csr);
            _accounts[user.guid] = new Account { User = user, PasswordHash = request.passwordHash, PrivateKey = request.privateKey };

            var secret = Keys.NewSecret();
            var store = new WsStore
            {
                storeGuid = new BravazaGuid().ToString(),
                type = WsStoreType.PERSONAL,
                version = "1",
                keyPairs = new[] { Keys.NewStoreKeyPair(BitConverter.ToString(secret).Replace("-", string.Empty).ToLowerInvariant()) },
                storeUsers = new[] { new WsStoreUser { storeUserGuid = user.guid, type = WsStoreUserType.OWNER, secrets = new[] { Keys.Encrypt(user.certificate, secret) } } }
            };
            _stores[store.storeGuid] = store;

            var customer = request.customer ?? new Customer();
            customer.primaryUserGuid = user.guid;
            customer.users = new[] { user };
            return new createCustomerResponse(customer);
        }

        private updatePrivateKeyResponse updatePrivateKey(updatePrivateKey request)
        {
            var account = BySession(request.sessionId);
            account.PrivateKey = request.privateKey;
            account.PasswordHash = request.passwordHash;
            account.TemporaryKey = null;
            return new updatePrivateKeyResponse();
        }

        private updateRecoveryKeyResponse updateRecoveryKey(updateRecoveryKey request)
        {
            var account = BySession(request.sessionId);
            account.RecoveryKey = request.recoveryKey;
            account.AnswerHash = request.answerHash;
            account.User.secretQuestion = request.secretQuestion;
            return new updateRecoveryKeyResponse();
        }

        /// <summary>
        /// Starting a recovery makes a temporary key; the stand-in writes it to its console in place
        /// of the e-mail. The key holds until it is removed, its attempts run out or a new private
        /// key is uploaded, so a wrong answer can be tried again with it.
        /// </summary>
        private getSecretQuestionResponse getSecretQuestion(getSecretQuestion request)
        {
            var account = ByEmail(request.email);
            if (account.RecoveryKey == null)
            {
                throw new Fault(3006, "User has not uploaded a secondary encrypted private key");
            }
            if (request.initiatePasswordRecovery)
            {
                account.TemporaryKey = _random.Next(100000, 1000000).ToString();
                account.AttemptsLeft = 3;
                Console.WriteLine("Temporary key for {0}: {1}", request.email, account.TemporaryKey);
            }
            return new getSecretQuestionResponse(new SecretQuestionResult { secretQuestion = account.User.secretQuestion });
        }

        private confirmTemporaryKeyResponse confirmTemporaryKey(confirmTemporaryKey request)
        {
            var account = ByEmail(request.email);
            if (account.TemporaryKey == null || account.TemporaryKey != request.temporaryKey)
            {
                account.AttemptsLeft = (short)Math.Max(0, account.AttemptsLeft - 1);
                if (account.AttemptsLeft == 0)
                {
                    account.TemporaryKey = null;
                }
                return new confirmTemporaryKeyResponse(new ConfirmTemporaryKeyResult
                {
                    confirmationFailed = true,
                    attemptsLeft = account.AttemptsLeft,
                    failureKey = 3000,
                    failureMessage = "Wrong authentication code"
                });
            }
            return new confirmTemporaryKeyResponse(new ConfirmTemporaryKeyResult
            {
                privateKey = account.RecoveryKey,
                certificate = account.User.certificate,
                sessionId = NewSession(account)
            });
        }

        private removeTemporaryKeyResponse removeTemporaryKey(removeTemporaryKey request)
        {
            ByEmail(request.email).TemporaryKey = null;
            return new removeTemporaryKeyResponse();
        }

        private Account BySession(string sessionId)
        {
            string guid;
            if (sessionId == null || !_sessions.TryGetValue(sessionId, out guid))
            {
                throw new Fault(3001, "Not logged in");
            }
            return _accounts[guid];
        }

        private Account ByEmail(string email)
        {
            var account = FindByEmail(email);
            if (account == null)
            {
                throw new Fault(1001, "User not found");
            }
            return account;
        }

        private Account FindByEmail(string email)
        {
            return _accounts.Values.FirstOrDefault(a => string.Equals(a.User.email, email, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<string> Emails(Account account)
        {
            var aliases = (account.User.contactInfos ?? new AbstractContactInfo[0]).OfType<EmailContactInfo>().Select(c => c.email);
            return new[] { account.User.email }.Concat(aliases).Where(e => e != null).Select(e => e.ToLowerInvariant());
        }

        private string NewSession(Account account)
        {
            var sessionId = new BravazaGuid().ToString();
            _sessions[sessionId] = account.User.guid;
            return sessionId;
        }

        private class Account
        {
            public User User;
            public string PasswordHash;
            public byte[] PrivateKey;
            public byte[] RecoveryKey;
            public byte[] AnswerHash;
            public string TemporaryKey;
            public short AttemptsLeft;
        }
    }
}

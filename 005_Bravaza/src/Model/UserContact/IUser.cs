using Bravaza.Common;
using System.Net.Mail;
using System.Security;

namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Interface for a user
    /// </summary>
	public interface IUser : IIndividual
	{
        /// <summary>
        /// Gets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        string FirstName { get; }

        /// <summary>
        /// Gets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        string LastName { get; }

        /// <summary>
        /// Gets the encrypted password of secret question.
        /// </summary>
        /// <value>
        /// The encrypted with password.
        /// </value>
        string EncryptedWithPassword { get; }

        /// <summary>
        /// Gets the encrypted answer for a secret question.
        /// </summary>
        /// <value>
        /// The encrypted with answer.
        /// </value>
        string EncryptedWithAnswer { get; }

        /// <summary>
        /// Gets the secret question.
        /// </summary>
        /// <value>
        /// The secret question.
        /// </value>
        string SecretQuestion { get; }

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <value>
        /// The certificate.
        /// </value>
        string Certificate { get; }

        /// <summary>
        /// Gets the CSR (Certificate Signing Request).
        /// </summary>
        /// <value>
        /// The CSR.
        /// </value>
        string Csr { get; }

        /// <summary>
        /// Gets the own store.
        /// </summary>
        /// <value>
        /// The own store.
        /// </value>
		IStore OwnStore { get; }

        /// <summary>
        /// Reconnect the connection to the server by using
        /// connect method with stored username and password.
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Logout the user and clear private key 
        /// available in memory.
        /// </summary>
        void Logout();

        /// <summary>
        /// Determines whether the user has the specified e-mail address
        /// </summary>
        /// <param name="address">The e-mail address.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        bool HasEmailAddress(MailAddress address, bool refresh = false);

        /// <summary>
        /// Add an e-mail alias to the user
        /// </summary>
        /// <param name="address">The e-mail address.</param>
        void AddEmailAlias(MailAddress address);

        /// <summary>
        /// Gets the store.
        /// </summary>
        /// <param name="storeGuid">The store GUID.</param>
        /// <param name="forceFetchFromServer">if set to <c>true</c> [force fetch from server].</param>
		IStore GetStore(BravazaGuid storeGuid, bool forceFetchFromServer = false);

        /// <summary>
        /// Adds the store.
        /// </summary>
        /// <param name="shareStore">The share store.</param>
		void AddStore(IStore shareStore);

        /// <summary>
        /// Removes the store.
        /// </summary>
        /// <param name="storeGuid">The store GUID.</param>
        /// <param name="removeFromServer">if set to <c>true</c> [remove from server].</param>
		void RemoveStore(BravazaGuid storeGuid, bool removeFromServer = false);

        /// <summary>
        /// Meant for checking whether a secret question is set before asking for one with
        /// GetSecretQuestion.
        /// </summary>
        bool HasSecretQuestion();

        /// <summary>
        /// Returns the question text, which is the value used to prompt for the answer when a
        /// temporary key is confirmed. The answer is never exposed here; only EncryptedWithAnswer
        /// holds material tied to it.
        /// </summary>
        string GetSecretQuestion();

        /// <summary>
        /// Takes the password and the answer as SecureString, like CreateUser, so neither secret
        /// has to pass through an ordinary string. The question itself is plain text because it is
        /// shown back to the user. The password is passed alongside the new answer, which matches
        /// the two values exposed above: EncryptedWithPassword and EncryptedWithAnswer.
        /// </summary>
        void EnablePasswordRecovery(string secretQuestion,
            SecureString password, SecureString secretAnswer);
	}
}

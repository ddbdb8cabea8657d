using System;
using System.Xml;
using System.Collections.Generic;
using System.Security;
using Bravaza.Common;

using Bravaza.Model;
using Bravaza.Model.VersionCheck;

using Bravaza.Services.Configuration;

namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// This interface represents a user factory
    /// </summary>
    public interface IUserFactory
	{
		/// <summary>
		/// Write-only, so a caller can supply a whole cache but cannot read it back through this
		/// interface.
		/// </summary>
		Dictionary<BravazaGuid, string> PublicKeyCache { set; }
		/// <summary>
		/// Takes the same BravazaGuid type as GetUserByGuid, so callers may hold either name.
		/// </summary>
		IUser GetUser(BravazaGuid userGuid);
        IUser GetUserByGuid(BravazaGuid guid);
		/// <summary>
		/// Resolves the customer from an email address, whose result can then be passed to
		/// CreateUser.
		/// </summary>
		ICustomer CheckAndResolveCustomer(string email);
		bool CheckInvitationCode(string invitationCode);
		/// <summary>
		/// Takes the key as PEM text, while GetPublicKey returns an XmlNode.
		/// </summary>
		void CachePublicKey(BravazaGuid guid, string publicKeyPem);
		XmlNode GetPublicKey(BravazaGuid userguid);
		string GetCertificate(string username, byte[] privKey, SecureString password);
		IUser GetUserByEmail(string email);
        /// <summary>
        /// Both results come back through out parameters, so the configuration and the private key
        /// are assigned even though the method returns void.
        /// </summary>
        void CreateUser(ICustomer customer, string username,
            SecureString password, string firstName, string lastName,
            string secretQuestion, SecureString secretAnswer,
            string authorizationCode, out IBravazaConfiguration configuration, out byte[] privateKey);
    }

    /// <summary>
    /// This class represents an invitation.
    /// </summary>
    public struct Invitation
    {
        /// <summary>
        /// Held as a string, unlike the BravazaGuid used elsewhere in this model.
        /// </summary>
        public string Guid;
        public string Email;
        public string Message;
        public DateTime Added;
        public bool Used;
        /// <summary>
        /// A value type, so assigning an Invitation copies all six fields.
        /// </summary>
        public bool ToMyCustomer;
    }
}

using System;
using System.Net.Mail;
using System.Collections.ObjectModel;
using System.IO;

namespace Bravaza.Model.Sharing
{
    /// <summary>
    /// Interface for managing shares
    /// </summary>
	public interface IShareHandler
    {
        /// <summary>
        /// Gets the share window handle.
        /// </summary>
        /// <value>The share window handle.</value>
        IntPtr? ShareWindowHandle { get; }

        /// <summary>
        /// Prepares the share.
        /// </summary>
        string PrepareShare();

        /// <summary>
        /// Updates the sharing list.
        /// </summary>
        /// <param name="addresses">The email addresses.</param>
        void UpdateSharingList(Collection<MailAddress> addresses);

        /// <summary>
        /// Notifies the remove user.
        /// </summary>
        void NotifyRemoveUser(bool letUserKeepFiles = false);

        /// <summary>
        /// Leaves the share.
        /// </summary>
        void LeaveShare(bool keepFiles = true);

        /// <summary>
        /// Unshare last secure folder completely
        /// </summary>
        /// <param name="letUsersKeepFiles">Let other users keep files.</param>
        void Unshare(bool letUsersKeepFiles = false);

        /// <summary>
        /// Compares against the current user's addresses, so an alias added through AddEmailAlias
        /// is expected to count as a match.
        /// </summary>
        bool HasCurrentUserEmail(MailAddress mailAddress);

        /// <summary>
        /// Takes the same MailAddress type as IUser.AddEmailAlias.
        /// </summary>
        void AddEmailAlias(MailAddress emailAddress);

        /// <summary>
        /// Returns a string, like PrepareShare and IWcfService.Send, so a share dialog opened
        /// through the local service can hand its result straight back to the caller.
        /// </summary>
        string InvokeShareWindow(DirectoryInfo directoryInfo, IntPtr hwndParent);
	}
}

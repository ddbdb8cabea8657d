using System;

using ZenneRo.Dialogs;
using ZenneRo.Helpers;
using ZenneRo.UserControls;
using ZenneRo.ViewModels;

namespace ZenneRo.Browser
{
    /// <summary>
    /// Share-related prompts and alerts. Members return void, so callers get no result or choice
    /// back from any of them.
    /// </summary>
    public interface IShareUi
    {
        /// <summary>
        /// show the share header title.
        /// </summary>
        void SetShareHeader();

        /// <summary>
        /// Actions taken if the user login at a "new" Mac/PC with a lost or missing share invitation
        /// </summary>
        void NotifyLoginRedirect();

        /// <summary>
        /// Alert that the provided email address format is invalid
        /// </summary>
        /// <param name="loginAddress">the mailAddress that was invalid</param>
        void NotifyInvalidEmail(System.Net.Mail.MailAddress loginAddress);

        /// <summary>
        /// Check restrictions for whether a user is allowed to share a directory
        /// </summary>
        void NotifyMemberInviteRestrictions();

        /// <summary>
        /// notify the user that an owner cannot update permissions for a member
        /// </summary>
        void NotifySettingMemberInviteNotSupported();

        /// <summary>
        /// notify the user that a change owner request is not supported
        /// </summary>
        void NotifyChangeOwnerNotSupported();

        /// <summary>
        /// Takes the directory name as a string already in its encrypted form, not a path or
        /// directory object.
        /// </summary>
        void NotifyShareInstructions(string encryptedDirectoryName);

        /// <summary>
        /// The icon type comes from Windows Forms even though the client also uses WPF. This lets
        /// the same MessageBoxIcon values pick the message's severity.
        /// </summary>
        void NotifyMessage(System.Windows.Forms.MessageBoxIcon icon, string message);

        /// <summary>
        /// Notifies a share has been created
        /// </summary>
        void NotifyNewShare();

        /// <summary>
        /// Only the directory name is passed; no details of the sync issues reach the
        /// implementation.
        /// </summary>
        void NotifySyncIssues(string directoryName);

        /// <summary>
        /// Alert that the provided email address is not a supported read receipt email address and is the alias is not already known
        /// </summary>
        /// <param name="invalidEmailException">the error resulting from the failed email check</param>
        /// <param name="mailAddress">the email address that was invalid</param>
        void HandleFailedEmailAlias(Exception invalidEmailException, System.Net.Mail.MailAddress mailAddress);

        /// <summary>
        /// Alert that the provided email address was successfully registered as the user's read receipt email address
        /// </summary>
        /// <param name="mailAddress">the email address that registered</param>
        void NotifyEmailAliasRegistered(System.Net.Mail.MailAddress mailAddress);


        /// <summary>
        /// Displays additional options for Email Aliases, including requesting a new alias and viewing a list of existing aliases
        /// </summary>
        void ShowEmailAliasOptions();


        /// <summary>
        /// Close the current dialog window, if any.
        /// </summary>
        void CloseDialog();


        /// <summary>
        /// Alert that the share is not registered and the user is not allowed to register, therefore the user may not access the contents of the share 
        /// </summary>
        void NotifyRegisterNotAllowed();


        /// <summary>
        /// Notify user of any change in the user's share status.
        /// </summary>
        void NotifyShareChanged();
        
        /// <summary>
        /// Notify the owner that he can't delete or leave the share because he's an owner.
        /// </summary>
        void NotifyOwnerCannotLeaveShare();
    }
}

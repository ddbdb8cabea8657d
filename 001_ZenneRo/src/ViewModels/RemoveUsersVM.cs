using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Data context of the remove-users dialog. The dialog passes the count of removed users and
    /// the added addresses that are not Bravaza users as well; it shows only the known users.
    /// </summary>
    public class RemoveUsersVM
    {
        public RemoveUsersVM(int removedUserCount, ObservableCollection<RemoveUserVM> knownUsers, HashSet<MailAddress> addedNonUsers)
        {
            KnownUsers = knownUsers;
        }

        public IEnumerable<RemoveUserVM> KnownUsers { get; private set; }
    }
}

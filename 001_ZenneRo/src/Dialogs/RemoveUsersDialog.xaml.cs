/*
 * Dialog in which the user picks known users to remove. Each supplied user is wrapped in a
 * RemoveUserVM. The view model that combines these with the removed-user count and the added
 * non-users is created only on Loaded. Submit copies the users whose rows are selected into
 * SelectedUsers, which callers read after the window closes. OK closes without collecting
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using ZenneRo.ViewModels;
using Bravaza.Model.UserContact;

namespace ZenneRo.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoveUsersDialog.xaml
    /// </summary>
    public partial class RemoveUsersDialog : Window
    {
        private readonly ObservableCollection<IUser> _selectedUsers = new ObservableCollection<IUser>();

        public RemoveUsersDialog(IEnumerable<IUser> knownUsers, HashSet<MailAddress> addedNonUsers, int removedUserCount )
        {
            InitializeComponent();

            Loaded += OnLoaded;

            _knownUsers = new ObservableCollection<RemoveUserVM>();

            foreach( var user in knownUsers )
            {
                _knownUsers.Add( new RemoveUserVM(user));
            }

            _addedNonUsers = addedNonUsers;
            _removedUserCount = removedUserCount;

            ContentRendered += ( sender, args ) =>
            {
                Bravaza.Model.BravazaAppContextFactory.AppContext.Analytics.NotifyAppView("RemoveUsersDialog");
            };
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DataContext = new RemoveUsersVM(_removedUserCount, _knownUsers, _addedNonUsers);
        }

        public IEnumerable<IUser> SelectedUsers
        {
            get
            {
                return _selectedUsers;
            }
        }

        private void SubmitClick( object sender, RoutedEventArgs e )
        {
            // Selections are read from the view model's KnownUsers, not from _knownUsers. If
            // DataContext is not a RemoveUsersVM, nothing is added and the window just closes.
            var removeUsersVM = DataContext as RemoveUsersVM;

            if (removeUsersVM != null)
            {
                if (removeUsersVM.KnownUsers != null)
                {
                    foreach (var user in removeUsersVM.KnownUsers)
                    {
                        if( user.IsSelected )
                        {
                            _selectedUsers.Add(user.User);
                        }
                    }
                }
            }

            // Neither button sets DialogResult, so a caller can tell the outcomes apart only by
            // whether SelectedUsers is empty.
            Close();
        }

        private readonly HashSet<MailAddress> _addedNonUsers;
        private readonly int _removedUserCount;

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private readonly ObservableCollection<RemoveUserVM> _knownUsers;
    }
}

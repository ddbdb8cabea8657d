/*
 * Runs the share dialog for a folder under the plain root and carries out the share changes made
 * from it: creating or reusing a share store, adding participants, removing users, leaving and
 * unsharing. InvokeShareWindow must run first, because it sets _folder, _newShare and _shareStore,
 * which every other member reads. For a new share, PrepareShare must come before
 * UpdateSharingList, because it creates _newDir and the unsaved store that UpdateSharingList
 * finishes. State lives in instance fields across the modal dialog, and after the dialog closes
 * the handler may clean up a cancelled new share and may prompt for user removals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using ZenneRo.Dialogs;
using ZenneRo.Helpers;
using ZenneRo.Properties;
using Bravaza;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Database;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.Sharing;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using log4net;
using IFolder = Bravaza.Model.Filesystem.IFolder;


namespace ZenneRo
{
	public class ShareHandler : IShareHandler
	{
		private static ILog logger;

		private readonly IShareFactory _shareFactory;
		private readonly DirectoryInfo _plainRoot;
		private readonly DirectoryInfo _encryptedRoot;
		/// <summary>
		/// Set by InvokeShareWindow from the local DB entry that matches the chosen directory.
		/// </summary>
		private IFolder _folder;
		private IStore _shareStore;
		/// <summary>
		/// True when the folder still belongs to the current user's own store, meaning it is not
		/// yet shared.
		/// </summary>
		private bool _newShare;
		/// <summary>
		/// Exception caught by PrepareShare, kept so Cleanup can show its message after an aborted
		/// dialog.
		/// </summary>
		private Exception _exception;

		/// <summary>
		/// Incremented by NotifyRemoveUser. A value above zero after the dialog triggers the
		/// RemoveUsers prompt.
		/// </summary>
		private int _removedUserCount;
		/// <summary>
		/// Addresses from the last UpdateSharingList that did not resolve to a user.
		/// </summary>
		private HashSet<MailAddress> _nonUsers;

		/// <summary>
		/// Encrypted-side share root: created for a new share or computed for an existing one in
		/// PrepareShare.
		/// </summary>
		private DirectoryInfo _newDir;

		public ShareHandler(IShareFactory shareFactory, DirectoryInfo plainRoot, DirectoryInfo encryptedRoot)
		{
			_shareFactory = shareFactory;
			_plainRoot = plainRoot;
			_encryptedRoot = encryptedRoot;
		}

		public bool IsShareWindowActive { get; private set; }
		public IntPtr? ShareWindowHandle { get; private set; }

		protected virtual IAnalyticsClient Analytics
		{
			// Virtual so a subclass can supply another analytics client.
			get { return BravazaAppContextFactory.AppContext.Analytics; }
		}

		private static ILog Log
		{
			get
			{
				// Created on first use and cached in the static field.
				return logger ?? (logger = LogManager.GetLogger(typeof (ShareHandler)));
			}
		}

		private ILocalDB DB
		{
			get { return LocalDB.Instance; }
		}

		/// <summary>
		/// Prepare to share a folder by creating a new store or preparing the existing one.
		/// </summary>
		/// <returns>Path to newly created (or enriched) share folder - null if unable to prepare share.</returns>
		public string PrepareShare()
		{
			// Any exception is logged and stored in _exception instead of propagating, and the
			// caller gets null.
			try
			{
				if (_newShare)
				{
					// A new share starts with no users and a fresh guid, and is marked not valid.
					// UpdateSharingList later adds the participants.
					_shareStore = Store.Create(new Collection<IUser>(), new BravazaGuid(), null);
					_shareStore.ContentPath = _folder.FullRelativePath;
					_shareStore.Valid = false;
					BravazaAppContextFactory.AppContext.CurrentUser.AddStore(_shareStore);
					Log.Debug("Creating a new store with guid " + _shareStore.StoreGuid);
					_newDir = _shareFactory.CreateEmptyShareRootFolder(_shareStore);
				}
				else
				{
					// An existing share is located by the folder's encrypted path and name under
					// the encrypted root.
					_newDir = new DirectoryInfo(Path.Combine(_encryptedRoot.FullName, _folder.EncryptedPath, _folder.EncryptedName));
				}

				// If this throws, the catch below turns it into a null result.
				BravazaAppContextFactory.AppContext.LocalFsProvider.AssertAvailableInCloud(_newDir);

				// Strips the provider root plus its separator and switches to forward slashes. For
				// example, root C:\R and dir C:\R\a\b give "a/b".
				string relativeFolderPath = _newDir.FullName.Remove(0, BravazaAppContextFactory.AppContext.LocalFsProvider.RootDirectory.FullName.Length + 1);
				return relativeFolderPath.Replace(Path.DirectorySeparatorChar, '/');
			}
			catch (Exception e)
			{
				Log.WarnFormat("{0} in PrepareShare with message: {1}", e.GetType(), e.Message);
				_exception = e;
				return null;
			}
		}

		/// <summary>
		/// Updates list of selected users, if they have registered Bravaza
		/// </summary>
		public void UpdateSharingList(Collection<MailAddress> addresses)
		{
			Log.Debug("UpdateSharingList called with " + addresses.Count + " addresses");
			HashSet<IUser> users;
			// Addresses with no matching user go into _nonUsers, which the dialog close logic
			// later checks.
			GetUsersAndNonUsers(addresses, out users, out _nonUsers);

			if (_newShare)
			{
				Log.DebugFormat("Creating the new store with guid {0} and {1} participants", _shareStore.StoreGuid, addresses.Count);
				Analytics.NotifyEvent(ApplicationCategories.Sharing, "addUsers", users == null ? 0 : users.Count);
				// Completes the store created in PrepareShare with the resolved users, then
				// initializes the share from _folder into _newDir.
				_shareStore = _shareStore.Update(users, null, _folder.FullRelativePath);
				_shareFactory.InitializeShare(_folder, _newDir, _shareStore);
			}
			else
			{
				// Fetches the server copy first so the duplicate check below uses current
				// participants.
				_shareStore = _shareStore.RefreshFromServer();

				// Compare with store on server and only add new users
				var newUsers = new HashSet<IUser>();
				var participantGuids = _shareStore.StoreUsers.Cast<StoreUser>().Select(storeUser => storeUser.StoreUserGuid).ToList();
				foreach (var newUser in users)
				{
					// Only users whose Guid is not already a participant are sent in the update.
					if (!participantGuids.Any(guid => guid.Equals(newUser.Guid)))
					{
						newUsers.Add(newUser);
					}
				}
				Log.DebugFormat("{0} users to add", newUsers.Count);
				_shareStore = _shareStore.Update(newUsers, null, _folder.FullRelativePath);
				Log.DebugFormat("Updated store has version {0} and {1} participants including owner", _shareStore.Version, _shareStore.StoreUsers.Count);
			}
		}

		public void NotifyRemoveUser(bool letUsersKeepFiles)
		{
			// Only counts the removal. The actual removal happens after the dialog closes, in
			// RemoveUsers.
			_removedUserCount++;
		}

		public void LeaveShare(bool keepFiles = true)
		{
			DBConnection connection = null;
			try
			{
				// The connection is opened with the flag set to true. The work is committed with
				// CommitTransaction only after the store deletion succeeds.
				if (!DB.CreateConnection(out connection, true))
				{
					throw new UnableToCreateConnectionException();
				}
				if (_shareStore == null)
				{
					Log.Warn("_shareStore shouldn't be null!");
					return;
				}
				if (!BravazaAppContextFactory.AppContext.CurrentUser.Guid.Equals(_shareStore.OwnerGuid))
				{
					var folderPath = _folder.FullRelativePath;
					// A non-owner leaves by sending an update that removes only their own guid.
					_shareStore.Update(null, new HashSet<string>() { BravazaAppContextFactory.AppContext.CurrentUser.Guid.ToString() }, null);

					if (keepFiles)
					{
						Log.DebugFormat("LeaveShare with keepFiles = true: Update all items in {0} with personal store id ", _folder.FullRelativePath);
						_shareFactory.MoveContentsToOwnStore(_folder);
						Analytics.NotifyEvent(ApplicationCategories.Sharing, "leaveShare", 1);
					}
					else
					{
						// Required to delete the "shared.elm" file. Deleting the sytncstreem file is not possible, as it might be locked: http://www.codeproject.com/Articles/24216/Desktop-Ini-File-MS-Vista
						var folder = new DirectoryInfo(Path.Combine(_plainRoot.FullName, folderPath));
						Analytics.NotifyEvent(ApplicationCategories.Sharing, "leaveShare", 0);

						try
						{
							// The first attempt deletes the whole tree recursively.
							folder.Delete(true);
						}
						catch (IOException e)
						{
							Log.Warn("Unable to delete share root at first try because of the following error, trying again", e);
							// The retry resets attributes, refreshes and waits 500 ms, then calls
							// the non-recursive Delete. If that throws, the outer catch logs it
							// and the DB store deletion below is skipped.
							folder.Attributes = FileAttributes.Directory | FileAttributes.Normal;
							folder.Refresh();
							Thread.Sleep(500);
							folder.Delete();
						}
					}

					// Runs after the files are moved or deleted. Failure throws, so the
					// transaction is not committed.
					if (!DB.DeleteStore(connection, _shareStore, false))
					{
						throw new UnableToDeleteStoreException();
					}

					DB.CommitTransaction(connection);
				}
				else
				{
					Log.Info("Owner leaving a store is not supported");
				}
			}
			catch (Exception exception)
			{
				Log.Error("Exception happened in LeaveShare: ", exception);
				Analytics.NotifyException(exception);
			}
			finally
			{
				// Runs on every path, including the early return when _shareStore is null.
				DB.EndConnection(connection);
			}
		}


		public void Unshare(bool letUsersKeepFiles)
		{
			try
			{
				var directoryInfo = new DirectoryInfo(Path.Combine(BravazaAppContextFactory.AppContext.BravazaPath.FullName, _folder.FullRelativePath));
				ShareFactory.RemoveShareIcon(directoryInfo);

				// Discards pending removals, so no RemoveUsers prompt follows an unshare.
				_removedUserCount = 0;

				// Update all elements encrypted path to point to the new personal store id
				var ownStore = BravazaAppContextFactory.AppContext.CurrentUser.OwnStore;
				// Records on the own store a property keyed by the share store guid, with the
				// device id as its value.
				BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.SetUserProperty(_shareStore.StoreGuid.ToString(), BravazaAppContextFactory.AppContext.DeviceId);
				Log.DebugFormat("Unshare: Moving all items from {0}, setting storeId to {1}", _folder.EncryptedName, ownStore.StoreGuid);
				_shareFactory.MoveContentsToOwnStore(_folder);

				// Remove from store, once its items are read with its keys and moved
				BravazaAppContextFactory.AppContext.CurrentUser.RemoveStore(_shareStore.StoreGuid, true);
			}
			catch (Exception e)
			{
				// Errors are only logged. Any steps before the failure stay done.
				Log.Error("Exception happened in Unshare:", e);
			}
		}

		public string InvokeShareWindow(DirectoryInfo directoryInfo, IntPtr hwndParent)
		{
			// Checks run in this order: location, an already open dialog, offline, and service not
			// reachable. Each one shows a message and returns before any DB work starts.
			if (!directoryInfo.IsChildOf(_plainRoot))
			{
				return String.Format(Resources.SharingFolderNotWithinBravaza, directoryInfo.FullName, _plainRoot.FullName);
			}

			if (ShareWindowHandle != null)
			{
				Log.Debug("Already an active share dialog running - inform the user.");
				MessageBox.Show(Control.FromHandle(hwndParent), Resources.SharingDialogAlreadyExists, Resources.SharingDialogAlreadyExistsTitle, MessageBoxButtons.OK);
				// Only one share dialog is allowed. The existing one is brought to the front
				// instead of opening another.
				Win32UiUtilities.TrySetWindowHandleOnTop(ShareWindowHandle.Value);
				return null;
			}

			if (ConnectionMonitorFactory.ConnectionMonitor.OnlineStatus < OnlineLevel.LocalServerConnected)
			{
				Log.Info("User tries to share while being offline");
				MessageBox.Show(Control.FromHandle(hwndParent), Resources.SharingOfflineNotPossibleMsg,
								Resources.SharingOfflineNotPossibleTitle, MessageBoxButtons.OK);
				return null;
			}

			if (ConnectionMonitorFactory.ConnectionMonitor.OnlineStatus < OnlineLevel.BravazaServiceAccessible)
			{
				Log.Info("User tries to share while not having access to Bravaza service");
				MessageBox.Show(Control.FromHandle(hwndParent), Resources.SharingBravazaServiceNotAccessibleMsg,
								Resources.SharingBravazaServiceNotAccessibleTitle, MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
				return null;
			}
			

			DBConnection connection = null;
			try
			{
				if (!DB.CreateConnection(out connection, false))
				{
					throw new UnableToCreateConnectionException();
				}
				// Converts to a path relative to the plain root. For example, root C:\P and dir
				// C:\P\Docs give the key "Docs".
				_folder = DB.GetItem(connection, directoryInfo.FullName.Remove(0, _plainRoot.FullName.Length + 1)) as IFolder;
				Log.DebugFormat("Found IFolder for the given share folder: {0}", _folder == null ? "_folder is null!" : _folder.ToString());
				if (_folder == null)
				{
					Log.Error("Couldn't find the folder to create share for in the database!");
					return null;
				}
				var invalidMessage = ShareNotAllowedReason(connection, directoryInfo);
				if (!String.IsNullOrEmpty(invalidMessage))
				{
					MessageBox.Show(Control.FromHandle(hwndParent), invalidMessage, Resources.SharingNotAllowedTitle, MessageBoxButtons.OK);
					return null;
				}
			}
			finally
			{
				// The connection is released on both the early returns and the normal path.
				DB.EndConnection(connection);
			}

			// If the folder is still in the user's own store, the share is new and PrepareShare
			// will create its store.
			_newShare = _folder.StoreGuid.Equals(BravazaAppContextFactory.AppContext.CurrentUser.OwnStore.StoreGuid);

			if (_newShare)
			{
				Log.Debug("This is a new share - _sharestore = null!");
				_shareStore = null;
			}
			else
			{
				try
				{
					// Get store reference from the MetadataFile
					var storeGuid = new BravazaGuid(File.ReadAllText(MetadataFile(_folder)).Split(' ')[0]);
					_shareStore = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeGuid);
				}
				catch (Exception e)
				{
					Log.Warn("Exception when trying to get Store guid from " + MetadataFile(_folder), e);
					MessageBox.Show("Could not show Dropbox dialog; see log file for details.", "Sharing error",
								MessageBoxButtons.OK, MessageBoxIcon.Error);
					// This is the only error path that returns a message, taken from the
					// exception.
					return e.Message;
				}
			}

			var email = new MailAddress(BravazaAppContextFactory.AppContext.CurrentUser.Name);

			// The dialog runs synchronously on the GUI dispatcher. The form is given this handler,
			// so all the follow-up below runs after ShowDialog returns.
			var dialogInvoke = new GuiOperation(() =>
			{
				// Fill in user fields and show dialog
				BrowserForm dialog = new BrowserForm(this, email, directoryInfo.Name, _newShare, _folder.IsCurrentUserOwner);
				var workingArea = Screen.FromHandle(hwndParent).WorkingArea;
				// Screens smaller than 1200x800 in either dimension get a maximized dialog. Larger
				// screens get a fixed 1200x800 size.
				if (workingArea.Width < 1200 || workingArea.Height < 800)
				{
					dialog.WindowState = FormWindowState.Maximized;
				}
				else
				{
					dialog.Size = new System.Drawing.Size(1200, 800);
				}

				IsShareWindowActive = true;
				// Set before ShowDialog and cleared after it. This is what the duplicate-dialog
				// check at the top reads.
				ShareWindowHandle = dialog.Handle;
				Analytics.NotifyAppView("BrowserSharingWindow");
				var retVal = dialog.ShowDialog(Control.FromHandle(hwndParent));
				IsShareWindowActive = false;
				ShareWindowHandle = null;
				dialog.Dispose();
				//If finally it is canceled or aborted clean up after it self 
				if (retVal == DialogResult.Abort || retVal == DialogResult.Cancel)
				{ // Error or user cancel -> Delete share store created at the beginning of this procedure
					try
					{
						// Only IO and service fault errors are caught here. Other exceptions leave
						// the dispatcher callback.
						Cleanup(dialog.DialogResult);
					}
					catch (IOException e)
					{
						Log.Warn("Unable to completely clean up after the browserform invocation because of IOException:", e);
					}
					catch (System.ServiceModel.FaultException e)
					{
						Log.Warn("Unable to completely clean up after the browserform invocation because of server error:", e);
					}
				}
				if (_nonUsers == null)
					_nonUsers = new HashSet<MailAddress>();
				// Remove users from store if user has been removed, or if any non-user has been added - in both cases to revoke any written properties
				if (_removedUserCount > 0 || (_nonUsers != null && _nonUsers.Count > 0))
				{
					// Runs after any outcome of the dialog, including cancel, whenever removals
					// were flagged or unknown addresses were added.
					_shareStore = _shareStore.RefreshFromServer();
					RemoveUsers();
					_nonUsers.Clear();
					_removedUserCount = 0;
				}
				if (_newShare)
				{
					var directory = new DirectoryInfo(Path.Combine(_plainRoot.FullName, _folder.FullRelativePath));
					// The last argument is true whenever the dialog did not end with OK.
					ShareFactory.HandleDesktopIniFile(_newDir, directory, retVal != DialogResult.OK);
				}
			});
			InvokeInGuiDispatcher(dialogInvoke);
			return null;
		}

		/// <summary>
		/// Removes the participants the user checks in the remove-users dialog from the share
		/// </summary>
		private void RemoveUsers()
		{
			var usersToRemove = new Collection<IUser>();
			// If StoreUsers is null, the method returns with no prompt and no update.
			if (_shareStore.StoreUsers == null)
			{
				// Something is very wrong here
				return;
			}
			foreach (StoreUser storeUser in _shareStore.StoreUsers)
			{
				// Every participant except the owner becomes a removal candidate, shown together
				// with the non-user addresses.
				if (storeUser.UserType != StoreUserType.Owner)
				{
					usersToRemove.Add(BravazaAppContextFactory.AppContext.UserFactory.GetUserByGuid(storeUser.StoreUserGuid));
				}
			}

			if (_nonUsers == null)
			{
				_nonUsers = new HashSet<MailAddress>();
			}

			// With no candidates and no non-users, nothing is shown or sent.
			if (usersToRemove.Count == 0 && _nonUsers.Count == 0)
			{
				//No users need to be removed
				return;
			}

			//Prompt for a list of users to remove
			var removeUsers = new RemoveUsersDialog(usersToRemove, _nonUsers, _removedUserCount);
			removeUsers.ShowDialog();
			// The users checked in the dialog are the ones removed from the store; the others stay.
			var removedUserGuids = new HashSet<string>(removeUsers.SelectedUsers.Cast<IUser>().Select(user => user.Guid.ToString()).ToList());

			_shareStore = _shareStore.Update(null, removedUserGuids, null);
			Analytics.NotifyEvent(ApplicationCategories.Sharing, "removeUsers", _removedUserCount);
			Log.DebugFormat("Updated store on server, store {0} now has version {1}", _shareStore.StoreGuid, _shareStore.Version);
			// Rewrites the metadata file in the "<guid> <version>" form that InvokeShareWindow
			// parses.
			File.WriteAllText(MetadataFile(_folder), _shareStore.StoreGuid + " " + _shareStore.Version);
		}

		/// <summary>
		/// Returns true if the given mail address is associated with the current user
		/// </summary>
		/// <param name="mailAddress"></param>
		public bool HasCurrentUserEmail(MailAddress mailAddress)
		{
			try
			{
				// Any exception is treated as "not the user's address" and returns false.
				return BravazaAppContextFactory.AppContext.CurrentUser.HasEmailAddress(mailAddress, true);
			}
			catch (Exception e)
			{
				Log.WarnFormat("Failed to check email address for user with message: {0}", e.Message);
				return false;
			}
		}

		/// <summary>
		/// Registers the given email address as an alias for the current user
		/// </summary>
		/// <param name="emailAddress"></param>
		public void AddEmailAlias(MailAddress emailAddress)
		{
			BravazaAppContextFactory.AppContext.CurrentUser.AddEmailAlias(emailAddress);
		}

		private static void GetUsersAndNonUsers(IEnumerable<MailAddress> addresses, out HashSet<IUser> users, out HashSet<MailAddress> nonUsers)
		{
			users = new HashSet<IUser>();
			nonUsers = new HashSet<MailAddress>();
			
			foreach (MailAddress address in addresses)
			{
				try
				{
					// Each address is looked up one by one. Only the model's FaultException marks
					// an address as a non-user, and other exceptions propagate to the caller.
					var user = BravazaAppContextFactory.AppContext.UserFactory.GetUserByEmail(address.ToString());
					users.Add(user);
				}
				catch (Bravaza.Model.Exceptions.FaultException)
				{
					//This address does not belong to a user
					nonUsers.Add(address);
				}
			}
		}


		private string MetadataFile(IFolder folder)
		{
			// Marker file inside the share's encrypted folder. Its existence is what makes
			// ShareNotAllowedReason skip the nesting check.
			return Path.Combine(_encryptedRoot.FullName, folder.EncryptedPath, folder.EncryptedName, ".shared.bravaza");
		}

		private void Cleanup(DialogResult dialogResult)
		{
			// Only a new share has things to undo: the created encrypted folder and the store,
			// both deleted.
			if (_newShare && _shareStore != null)
			{
				if (_shareStore != null)
				{
					// and remove (created) folder
					if (_newDir != null && _newDir.Exists)
					{
						_newDir.Delete(true);
					}
					_shareStore.Delete(true);
				}
			}

			// For an existing share, nothing is undone. An Abort only shows a message, which
			// includes the PrepareShare exception text if one was stored.
			if (!_newShare && dialogResult == DialogResult.Abort)
			{ // Show error message if that's the case
				MessageBox.Show(
						String.Format("An error happened when navigating to Dropbox:{0}\n\n You may retry the operation.", _exception == null ? string.Empty : "\n\n" + _exception.Message + "."),
						"Dropbox interaction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// In which thread to do the dishes (invoked)
		/// </summary>
		private delegate void GuiOperation();

		private void InvokeInGuiDispatcher(Delegate guiInvoke)
		{
			// Both branches call Invoke synchronously. From the GUI thread, the operation runs
			// directly on the current dispatcher.
			if (Dispatcher.CurrentDispatcher != App.GuiDispatcher)
			{
				App.GuiDispatcher.Invoke(DispatcherPriority.Normal, guiInvoke);
			}
			else
			{
				// Do on main thread
				Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Normal, guiInvoke);
			}
		}

		private string ShareNotAllowedReason(DBConnection connection, DirectoryInfo directory)
		{
			if (!FolderIsInsideBravaza(directory))
			{
				return "You can only share folders inside your Bravaza folder";
			}
			// The nesting check runs only for folders without the metadata file, meaning new
			// shares.
			if (!File.Exists(MetadataFile(_folder)))
			{ // This is a new share
				var stores = LocalDB.Instance.GetCurrentActiveStores(connection);
				foreach (var currentActiveStore in stores)
				{
					// Appending a backslash makes the test whole-component: "Docs" is rejected
					// against "Docs\Sub" or its parent, but "Docs" against "Docs2" is not, because
					// "Docs2\" does not start with "Docs\".
					if ((currentActiveStore.ContentPath + "\\").StartsWith(_folder.FullRelativePath + "\\", StringComparison.Ordinal)
						|| (_folder.FullRelativePath + "\\").StartsWith(currentActiveStore.ContentPath + "\\", StringComparison.Ordinal))
					{
						return "A share inside a share is not allowed";
					}
				}
			}
			// An empty string means sharing is allowed.
			return string.Empty;
		}

		private bool FolderIsInsideBravaza(DirectoryInfo folder)
		{
			// Rejects the root itself and requires the full name to start with the root's full
			// name, using a case-sensitive ordinal comparison.
			return !folder.FullName.Equals(_plainRoot.FullName, StringComparison.Ordinal) && folder.FullName.StartsWith(_plainRoot.FullName, StringComparison.Ordinal);
		}
	}
}

using System;
using System.Windows;
using System.Windows.Input;

namespace Bravaza.Application.Wpf.ViewModels
{
    /// <summary>
    /// Each action pairs a Can* property with a method of routed-handler shape (sender, args). No
    /// rule is shown tying the two, so callers check the flag themselves.
    /// </summary>
    public interface IViewModel
    {
        /// <summary>
        /// A string, not System.Guid; there is no shown format or uniqueness rule.
        /// </summary>
        string Guid { get; }

        /// <summary>
        /// Two separate flags; nothing here says one implies the other.
        /// </summary>
        bool IsCurrentVM { get; }
        bool IsSelectedVM { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether this instance can open.
        /// </summary>
        /// <value><c>true</c> if this instance can open; otherwise, <c>false</c>.</value>
        bool CanOpen { get; }

        /// <summary>
        /// Opens the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        void Open(object sender, ExecutedRoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can delete.
        /// </summary>
        /// <value><c>true</c> if this instance can delete; otherwise, <c>false</c>.</value>
        bool CanDelete { get; }

        /// <summary>
        /// Deletes the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Delete(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can add.
        /// </summary>
        /// <value><c>true</c> if this instance can add; otherwise, <c>false</c>.</value>
        bool CanAdd { get; }

        /// <summary>
        /// Adds the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Add(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can copy.
        /// </summary>
        /// <value><c>true</c> if this instance can copy; otherwise, <c>false</c>.</value>
        bool CanCopy { get; }

        /// <summary>
        /// Copies the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Copy(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can cut.
        /// </summary>
        /// <value><c>true</c> if this instance can cut; otherwise, <c>false</c>.</value>
        bool CanCut { get; }

        /// <summary>
        /// Cuts the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Cut(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can paste.
        /// </summary>
        /// <value><c>true</c> if this instance can paste; otherwise, <c>false</c>.</value>
        bool CanPaste { get; }

        /// <summary>
        /// Pastes the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Paste(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can refresh.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can refresh; otherwise, <c>false</c>.
        /// </value>
        bool CanRefresh { get; }

        /// <summary>
        /// Refreshes the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        void Refresh(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can rename.
        /// </summary>
        /// <value><c>true</c> if this instance can rename; otherwise, <c>false</c>.</value>
        bool CanRename { get; }

        /// <summary>
        /// Renames the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Rename(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gets a value indicating whether this instance can share.
        /// </summary>
        /// <value><c>true</c> if this instance can share; otherwise, <c>false</c>.</value>
        bool CanShare { get; }

        /// <summary>
        /// Shares the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Share(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gates Export; unlike the members above, it has no doc comment of its own.
        /// </summary>
        bool CanExport { get; }

        /// <summary>
        /// Exports the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Export(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Gates Import. ImportFolder below has no Can* property of its own.
        /// </summary>
        bool CanImport { get; }

        /// <summary>
        /// Imports the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void Import(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// Imports a folder for the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void ImportFolder(object sender, RoutedEventArgs eventArgs);

        bool CanAddFolder { get; }

        void AddFolder(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// AddContact, CreateContact and RemoveContact each have their own flag, so one may be
        /// allowed while another is not.
        /// </summary>
        bool CanAddContact { get; }

        void AddContact(object sender, RoutedEventArgs eventArgs);

        bool CanCreateContact { get; }

        void CreateContact(object sender, RoutedEventArgs eventArgs);

        bool CanRemoveContact { get; }

        void RemoveContact(object sender, RoutedEventArgs eventArgs);

        /// <summary>
        /// AddGroup and CreateGroup are gated separately, like the contact pair above.
        /// </summary>
        bool CanAddGroup { get; }

        void AddGroup(object sender, RoutedEventArgs eventArgs);

        bool CanCreateGroup { get; }

        void CreateGroup(object sender, RoutedEventArgs eventArgs);
    }
}

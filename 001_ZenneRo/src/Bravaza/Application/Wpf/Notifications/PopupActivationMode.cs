namespace Bravaza.Application.Wpf.Notifications
{
	/// <summary>
	/// Represent the mouse buttons or actions that should cause popups
	/// to show.
	/// </summary>
	public enum PopupActivationMode
	{
		/// <summary>
		/// Popups should open on left-clicks of the tray icon.
		/// </summary>
		LeftClick = 0,
		/// <summary>
		/// Popups should open on right-clicks of the tray icon.
		/// </summary>
		RightClick = 1,
		/// <summary>
		/// Popups should open on double clicks of the tray icon.
		/// </summary>
		DoubleClick = 2,
		/// <summary>
		/// Popups should open on right-clicks of the tray icon
		/// or on left-clicks.
		/// </summary>
		LeftOrRightClick = 3,
		/// <summary>
		/// Popups should open on left-clicks or double clicks
		/// of the tray icon.
		/// </summary>
		LeftOrDoubleClick = 4,
		/// <summary>
		/// Popups should open only when the tray icon is
		/// middle-clicked.
		/// </summary>
		MiddleClick = 5,
		/// <summary>
		/// Popups should open only when the tray icon is
		/// clicked in any way.
		/// </summary>
		All = 6
	}
}

namespace Bravaza.Application.Wpf.Notifications.Interop
{
	/// <summary>
	/// Used to initialize a balloon ToolTip.
	/// </summary>
	public enum BalloonFlags
	{
		/// <summary>
		/// No flags set
		/// </summary>
		None = 0x0,

		// icon flags are mutually exclusive
		// and take only the lowest 2 bits
		/// <summary>
		/// An information icon.
		/// </summary>
		Info = 0x1,
		/// <summary>
		/// A warning icon.
		/// </summary>
		Warning = 0x2,
		/// <summary>
		/// An error icon.
		/// </summary>
		Error = 0x3,

		/// <summary>
		/// A user icon <see cref="TrayInfo.BalloonIcon">see BalloonIcon property</see>.
		/// </summary>
		User = 0x4,

		/// <summary>
		/// Do not play the default sound.
		/// </summary>
		NoSound = 0x10,

		/// <summary>
		/// A large icon.
		/// </summary>
		LargeIcon = 0x20,

		/// <summary>
		/// A rarely used flag - do not attempt to honour it. 
		/// </summary>
		/// <remarks>
		/// Quote MSDN: Do not display the balloon notification if the current user is in "quiet time", 
		/// which is the state in which a user is presenting, running an app in full-screen mode,
		/// or has set his User Notification level to not show any notifications or badges, 
		/// or Quiet Hours during which notifications and badges are not shown.
		/// </remarks>
		RespectQuietTime = 0x80
	}
}

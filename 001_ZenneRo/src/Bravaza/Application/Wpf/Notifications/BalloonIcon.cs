namespace Bravaza.Application.Wpf.Notifications
{
	/// <summary>
	/// The balloon's icon as used in <see cref="TaskbarIcon.ShowBalloonTip"/>.
	/// </summary>
	public enum BalloonIcon
	{
		/// <summary>
		/// None is first, so it is the default value (0) of a BalloonIcon.
		/// </summary>
		None,
		/// <summary>
		/// Shows an info icon in the TrayBalloon.
		/// </summary>
		Info,
		/// <summary>
		/// Shows a warning icon in the TrayBalloon.
		/// </summary>
		Warning,
		/// <summary>
		/// Shows an error icon in the TrayBalloon.
		/// </summary>
		Error
	}
}

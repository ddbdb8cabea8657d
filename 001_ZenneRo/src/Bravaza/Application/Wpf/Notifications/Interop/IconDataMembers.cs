/*
 * Combinable bit flags; each member is a distinct single bit, so values can be OR-ed.
 */
using System;

namespace Bravaza.Application.Wpf.Notifications.Interop
{
	[Flags]
	public enum IconDataMembers
	{
		Message = 0x1,
		Icon = 0x2,
		Tip = 0x4,
		State = 0x8,
		Info = 0x10,
		Realtime = 0x40,
		UseLegacyToolTips = 0x80
	}
}

using System;
using System.Runtime.InteropServices;
using Bravaza.Application.Wpf.Notifications.Interop;

namespace ZenneRo.Notifications.Interop
{
    /// <summary>
    /// NOTIFYICONDATA as Shell_NotifyIcon reads it (Vista and later). Fields stay in this order;
    /// ValidMembers says which of them a call changes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyIconData
    {
        public uint cbSize;
        public IntPtr WindowHandle;
        public uint TaskbarIconId;
        public IconDataMembers ValidMembers;
        public uint CallbackMessageId;
        public IntPtr IconHandle;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string ToolTipText;

        public IconState IconState;
        public IconState StateMask;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string BalloonText;

        /// <summary>
        /// The NotifyIconVersion with NotifyCommand.SetVersion; the balloon timeout otherwise.
        /// </summary>
        public uint VersionOrTimeout;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string BalloonTitle;

        public BalloonFlags BalloonFlags;
        public Guid TaskbarIconGuid;
        public IntPtr CustomBalloonIconHandle;
    }

    /// <summary>
    /// The native calls of the tray icon.
    /// </summary>
    internal static class WinApi
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool Shell_NotifyIcon(NotifyCommand command, [In] ref NotifyIconData data);

        [DllImport("user32.dll")]
        internal static extern bool GetCursorPos(ref Point point);
    }
}

/*
 * Declares Win32 interop types: a sequential-layout window class record whose strings marshal as
 * UTF-16 pointers, the window-procedure delegate type it holds, and four int enums.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Bravaza.Application.Wpf.Notifications.Interop
{
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowClass
    {
        public uint Style;

        /// <summary>
        /// A delegate stored here is marshaled as a function pointer, so the delegate object must
        /// stay referenced while native code may call it, or the garbage collector can reclaim it.
        /// </summary>
        public WindowProcedureHandler WndProc;

        public int ClsExtra;
        public int WndExtra;

        public IntPtr Instance;
        public IntPtr Icon;
        public IntPtr Cursor;
        public IntPtr Background;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string MenuName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string ClassName;
    }

    public delegate Int64 WindowProcedureHandler(IntPtr hwnd, UInt32 msg, UInt32 wparam, UInt32 lparam);

    public enum IconState : int
    {
        Visible,
        Hidden
    }

    public enum MouseEvent : int
    {
        MouseMove,
        IconRightMouseDown,
        IconLeftMouseDown,
        IconRightMouseUp,
        IconLeftMouseUp,
        IconMiddleMouseDown,
        IconMiddleMouseUp,
        IconDoubleClick,
        BalloonToolTipClicked
    }

    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so reordering them changes the
    /// numbers passed on.
    /// </summary>
    public enum NotifyCommand : int
    {
        Add,
        Modify,
        Delete,
        SetFocus,
        SetVersion
    };

    public enum NotifyIconVersion : int
    {
        Win95 = 0,	// Win95, WinNT4
        Win2000 = 3,	// Windows 2000
        Vista = 4	// Windows Vista and later
    };
}

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using Bravaza.Application.Wpf.Notifications;
using Bravaza.Application.Wpf.Notifications.Interop;
using ZenneRo.Helpers;
using ZenneRo.Notifications.Interop;
using Icon = System.Drawing.Icon;

namespace ZenneRo.Notifications
{
    /// <summary>
    /// The program's icon in the notification area. A hidden window receives the shell's mouse
    /// and balloon messages on the thread that created the icon: a right click opens ContextMenu
    /// at the cursor, a double click raises TrayMouseDoubleClick and a click on a balloon raises
    /// TrayBalloonTipClicked. The icon is added to the tray when Icon is first set.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// WM_APP + 1, the message the shell sends to the hidden window. Its low word of lParam
        /// is the mouse or balloon message.
        /// </summary>
        private const int CallbackMessageId = 0x8001;
        private const int WmLeftButtonDoubleClick = 0x0203;
        private const int WmRightButtonUp = 0x0205;
        private const int NinBalloonUserClick = 0x0405;

        /// <summary>
        /// Only carries the balloon's event item to the handlers, as the args' Source.
        /// </summary>
        private static readonly RoutedEvent BalloonClickedEvent = EventManager.RegisterRoutedEvent(
            "BalloonClicked", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        private readonly object _iconLock = new object();
        private readonly HwndSource _messageSink;
        private NotifyIconData _iconData;
        private Icon _icon;
        private object _balloonEventItem;
        private bool _iconAdded;
        private bool _disposed;

        public TaskbarIcon()
        {
            _messageSink = new HwndSource(new HwndSourceParameters("TaskbarIcon") { WindowStyle = 0, Width = 0, Height = 0 });
            _messageSink.AddHook(OnWindowMessage);

            _iconData = new NotifyIconData
                            {
                                cbSize = (uint)Marshal.SizeOf(typeof(NotifyIconData)),
                                WindowHandle = _messageSink.Handle,
                                CallbackMessageId = CallbackMessageId,
                                VersionOrTimeout = (uint)NotifyIconVersion.Vista
                            };
        }

        public event RoutedEventHandler TrayMouseDoubleClick;

        public event RoutedEventHandler TrayBalloonTipClicked;

        /// <summary>
        /// A plain property under a lock, not a dependency property, so the progress timer may set
        /// it from its own thread.
        /// </summary>
        public Icon Icon
        {
            get
            {
                lock (_iconLock)
                {
                    return _icon;
                }
            }
            set
            {
                lock (_iconLock)
                {
                    if (_disposed)
                    {
                        return;
                    }

                    _icon = value;
                    _iconData.IconHandle = value == null ? IntPtr.Zero : value.Handle;
                    _iconData.ValidMembers = IconDataMembers.Message | IconDataMembers.Icon;
                    if (_iconAdded)
                    {
                        WinApi.Shell_NotifyIcon(NotifyCommand.Modify, ref _iconData);
                    }
                    else
                    {
                        _iconAdded = WinApi.Shell_NotifyIcon(NotifyCommand.Add, ref _iconData);
                        WinApi.Shell_NotifyIcon(NotifyCommand.SetVersion, ref _iconData);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a balloon over the icon. A click on it raises TrayBalloonTipClicked with
        /// eventItem as the args' Source. Does nothing before the icon is in the tray.
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon icon, object eventItem)
        {
            lock (_iconLock)
            {
                if (!_iconAdded || _disposed)
                {
                    return;
                }

                _balloonEventItem = eventItem;
                _iconData.BalloonTitle = title ?? string.Empty;
                _iconData.BalloonText = message ?? string.Empty;
                // BalloonIcon and BalloonFlags number None, Info, Warning and Error alike.
                _iconData.BalloonFlags = (BalloonFlags)icon;
                _iconData.ValidMembers = IconDataMembers.Info;
                WinApi.Shell_NotifyIcon(NotifyCommand.Modify, ref _iconData);
            }
        }

        public void Dispose()
        {
            lock (_iconLock)
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                if (_iconAdded)
                {
                    WinApi.Shell_NotifyIcon(NotifyCommand.Delete, ref _iconData);
                }
            }

            _messageSink.RemoveHook(OnWindowMessage);
            _messageSink.Dispose();
        }

        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != CallbackMessageId)
            {
                return IntPtr.Zero;
            }

            switch ((int)(lParam.ToInt64() & 0xFFFF))
            {
                case WmLeftButtonDoubleClick:
                    var doubleClick = TrayMouseDoubleClick;
                    if (doubleClick != null)
                    {
                        doubleClick(this, new RoutedEventArgs());
                    }
                    break;

                case WmRightButtonUp:
                    ShowContextMenu();
                    break;

                case NinBalloonUserClick:
                    var balloonClick = TrayBalloonTipClicked;
                    if (balloonClick != null)
                    {
                        balloonClick(this, new RoutedEventArgs(BalloonClickedEvent, _balloonEventItem ?? this));
                    }
                    break;
            }

            handled = true;
            return IntPtr.Zero;
        }

        /// <summary>
        /// The cursor position comes in device pixels and is scaled to the menu's units. The menu's
        /// window is put in the foreground, or it would not close on a click elsewhere.
        /// </summary>
        private void ShowContextMenu()
        {
            if (ContextMenu == null)
            {
                return;
            }

            var cursor = new Interop.Point();
            WinApi.GetCursorPos(ref cursor);
            PresentationSource source = PresentationSource.FromVisual(this);
            Matrix fromDevice = source == null ? Matrix.Identity : source.CompositionTarget.TransformFromDevice;

            ContextMenu.Placement = PlacementMode.AbsolutePoint;
            ContextMenu.HorizontalOffset = cursor.X * fromDevice.M11;
            ContextMenu.VerticalOffset = cursor.Y * fromDevice.M22;
            ContextMenu.IsOpen = true;

            var menuSource = PresentationSource.FromVisual(ContextMenu) as HwndSource;
            if (menuSource != null)
            {
                Win32UiUtilities.TrySetWindowForeground(menuSource.Handle);
            }
        }
    }
}

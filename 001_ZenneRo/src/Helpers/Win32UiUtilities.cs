using System;
using System.Windows;
using System.Windows.Interop;
using log4net;

namespace ZenneRo.Helpers
{
    /// <summary>
    /// Window handling through NativeUiMethods. The Try methods never throw; they return false
    /// when the call failed or the native library is missing.
    /// </summary>
    public static class Win32UiUtilities
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Win32UiUtilities));

        /// <summary>
        /// SetWindowPos flags: keep the size and position, only change the Z order.
        /// </summary>
        private const uint SwpNoSize = 0x0001;
        private const uint SwpNoMove = 0x0002;

        /// <summary>
        /// Puts the window at the top of the Z order (HWND_TOP), not into the topmost band.
        /// </summary>
        public static bool TrySetWindowHandleOnTop(IntPtr windowHandle)
        {
            try
            {
                return NativeUiMethods.SetWindowPos(windowHandle, IntPtr.Zero, 0, 0, 0, 0, SwpNoSize | SwpNoMove);
            }
            catch (Exception e)
            {
                Log.Debug("Unable to bring window to the top: " + e.Message);
                return false;
            }
        }

        public static bool TrySetWindowForeground(IntPtr windowHandle)
        {
            try
            {
                return NativeUiMethods.SetForegroundWindow(windowHandle);
            }
            catch (Exception e)
            {
                Log.Debug("Unable to set window to the foreground: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The WPF window as a Windows Forms owner, for Windows Forms dialogs and message boxes.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetIWin32Window(this Window window)
        {
            return new Win32Window(new WindowInteropHelper(window).Handle);
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}

using System.Runtime.InteropServices;

namespace ZenneRo.Notifications.Interop
{
    /// <summary>
    /// POINT Structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        /// <summary>
        /// Specifies the x-coordinate of the point.
        /// </summary>
        public int X;
        /// <summary>
        /// Specifies the y-coordinate of the point.
        /// </summary>
        public int Y;
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Bravaza.Model
{
    /// <summary>
    /// Tells Explorer that a share folder changed, so it reads its desktop.ini and shows the share
    /// icon.
    /// </summary>
    public static class ShareIconVerifier
    {
        private const int ShcneUpdateDir = 0x1000;
        private const uint ShcnfPathW = 0x5;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern void SHChangeNotify(int eventId, uint flags, string item1, IntPtr item2);

        public static void VerifyShareIcon(DirectoryInfo shareFolder)
        {
            // Only Windows has an Explorer to tell.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SHChangeNotify(ShcneUpdateDir, ShcnfPathW, shareFolder.FullName, IntPtr.Zero);
            }
        }
    }
}

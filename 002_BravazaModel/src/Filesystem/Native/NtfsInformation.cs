/*
 * Gets a stable identity for a file or folder from Windows: the file index and volume serial. It
 * opens a handle with CreateFile and reads those values with GetFileInformationByHandle. It
 * returns null instead of throwing when the system is not Windows NT, the item is missing, the
 * drive is neither fixed nor network, or either call fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Bravaza.Model.Filesystem.Native
{
    /// <summary>
    /// The file index and volume serial that Windows keeps for a file or folder on a fixed drive.
    /// Other systems give none here.
    /// </summary>
    public class NtfsInformation : IFileSystemInformation
    {
        /// <summary>
        /// Only the right to read attributes is asked for, so the content need not be readable; all
        /// sharing modes keep other processes' open handles from blocking the call.
        /// </summary>
        private const uint FileReadAttributes = 0x80;
        private const uint FileShareAll = 0x7;
        private const uint OpenExisting = 3;
        private const uint FileFlagBackupSemantics = 0x02000000;

        /// <summary>
        /// Sequential layout makes the fields marshal in the order Windows writes them, so
        /// reordering or removing a field shifts every value after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ByHandleFileInformation
        {
            public uint FileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        /// <summary>
        /// A SafeFileHandle lets the using block close the handle even when a later step returns
        /// early.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(SafeFileHandle file, out ByHandleFileInformation information);

        public FileIdentity? GetFileIdentity(FileSystemInfo file)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || !file.Exists)
            {
                return null;
            }
            var root = Path.GetPathRoot(file.FullName);
            if (string.IsNullOrEmpty(root) || new DriveInfo(root).DriveType != DriveType.Fixed && new DriveInfo(root).DriveType != DriveType.Network)
            {
                return null;
            }
            // Backup semantics let a folder be opened as well as a file.
            using (var handle = CreateFile(file.FullName, FileReadAttributes, FileShareAll, IntPtr.Zero, OpenExisting, FileFlagBackupSemantics, IntPtr.Zero))
            {
                ByHandleFileInformation information;
                // An invalid handle means CreateFile failed, so it is checked before the handle is
                // passed on.
                if (handle.IsInvalid || !GetFileInformationByHandle(handle, out information))
                {
                    return null;
                }
                // A file index is unique only within one volume, so the volume serial is kept with
                // it.
                return new FileIdentity(information.FileIndexHigh, information.FileIndexLow, information.VolumeSerialNumber);
            }
        }
    }
}

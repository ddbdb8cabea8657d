using System;
using System.IO;
using System.Linq;
using Bravaza.Model.Filesystem.Native;
using Microsoft.Win32;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Folder tests and copies, and the work folder kept in the registry.
    /// </summary>
    public static class ExtensionMethods
    {
        private const string BravazaKeyPath = @"Software\Bravaza";
        private const string BravazaPathValueName = "BravazaPath";

        /// <summary>
        /// The work folder stored under the key, or null when none is stored.
        /// </summary>
        public static DirectoryInfo GetBravazaPath(this RegistryKey root)
        {
            using (var key = root.OpenSubKey(BravazaKeyPath))
            {
                var path = key == null ? null : key.GetValue(BravazaPathValueName) as string;
                return string.IsNullOrEmpty(path) ? null : new DirectoryInfo(path);
            }
        }

        public static void SetBravazaPath(this RegistryKey root, DirectoryInfo bravazaPath)
        {
            using (var key = root.CreateSubKey(BravazaKeyPath))
            {
                key.SetValue(BravazaPathValueName, bravazaPath.FullName);
            }
        }

        /// <summary>
        /// True when the folder lies somewhere below parent.
        /// </summary>
        public static bool IsChildOf(this DirectoryInfo directory, DirectoryInfo parent)
        {
            var parentPath = parent.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return directory.FullName.StartsWith(parentPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the folder with everything in it to destination, which is created.
        /// </summary>
        public static void CopyDirectory(this DirectoryInfo source, string destination)
        {
            Directory.CreateDirectory(destination);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destination, file.Name), true);
            }
            foreach (var directory in source.GetDirectories())
            {
                directory.CopyDirectory(Path.Combine(destination, directory.Name));
            }
        }

        /// <summary>
        /// Moves the folder to newFolder, or copies it there when newFolder is on another volume
        /// and returns true; the caller deletes the old tree after a copy.
        /// </summary>
        public static bool MoveOrCopyTo(this DirectoryInfo oldPath, DirectoryInfo newFolder)
        {
            var ntFsInformation = new NtfsInformation();
            // GetValueOrDefault turns a missing identity into a default struct, so two unresolved
            // lookups compare equal and take the move path.
            if (ntFsInformation.GetFileIdentity(newFolder.Parent).GetValueOrDefault().VolumeSerialNumber 
                == ntFsInformation.GetFileIdentity(oldPath).GetValueOrDefault().VolumeSerialNumber)
            {
                // Same volume serial on the new parent and the old folder: a rename is enough.
                // Directory.Move cannot cross volumes, so otherwise the folder is copied and the
                // volume change flagged for listeners.
                Directory.Move(oldPath.FullName, newFolder.FullName);
                return false;
            }
            oldPath.CopyDirectory(newFolder.FullName);
            return true;
        }

        public static bool ContainsNoBravazaFiles(this DirectoryInfo directory)
        {
            return !directory.EnumerateFileSystemInfos("*.bravaza").Any();
        }

        public static bool ContainsOnlyDotSharedDotBravazaFile(this DirectoryInfo directory)
        {
            var entries = directory.GetFileSystemInfos();
            return entries.Length == 1 && entries[0].Name.Equals(Filenames.SharedDotBravazaFile, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasDesktopIniFile(this DirectoryInfo directory)
        {
            return File.Exists(Path.Combine(directory.FullName, Filenames.DesktopDotIni));
        }
    }
}

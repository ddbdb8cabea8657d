using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Model;

namespace ZenneRo.Helpers
{
    /// <summary>
    /// The checksum the checksum dialog shows. A file's checksum is the one its encrypted copy
    /// carries (FileCrypt's hex MD5 of the plain content). A folder's checksum is the hex MD5 of
    /// one line per file below it, "relative/path TAB checksum", in ordinal
    /// order of the paths, so the same content gives the same value wherever the folder lies.
    /// Hidden files and folders (the work folder's lock and metadata) are left out.
    /// </summary>
    public static class ContentChecksum
    {
        public static string Compute(FileSystemInfo item)
        {
            var folder = item as DirectoryInfo;
            if (folder == null)
            {
                return FileCrypt.Checksum((FileInfo)item);
            }

            var lines = new List<string>();
            AddFileLines(folder, string.Empty, lines);
            lines.Sort(StringComparer.Ordinal);

            using (MD5 md5 = MD5.Create())
            {
                return FileCrypt.Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(lines))));
            }
        }

        private static void AddFileLines(DirectoryInfo folder, string relativePath, List<string> lines)
        {
            foreach (FileInfo file in folder.GetFiles())
            {
                if (!file.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    lines.Add(relativePath + file.Name + "\t" + FileCrypt.Checksum(file) + "\n");
                }
            }
            foreach (DirectoryInfo directory in folder.GetDirectories())
            {
                if (!directory.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    AddFileLines(directory, relativePath + directory.Name + "/", lines);
                }
            }
        }
    }
}

/*
 * Snapshot of a folder's direct child counts, its total file and folder counts and its total byte
 * size, with values fixed at construction. Deriving from MarshalByRefObject makes it cross
 * AppDomain boundaries by reference instead of as a copy.
 */
using System;

namespace Bravaza.Model.Filesystem
{
    public class FolderSummary : MarshalByRefObject, IFolderSummary
    {
        public FolderSummary(uint childFilesCount, uint childFoldersCount, uint totalFilesCount, 
            uint totalFoldersCount, ulong totalFileSize)
        {
            ChildFilesCount = childFilesCount;
            ChildFoldersCount = childFoldersCount;
            TotalFilesCount = totalFilesCount;
            TotalFoldersCount = totalFoldersCount; ;
            TotalFileSize = totalFileSize;
        }

        public uint ChildFilesCount { get; private set; }
        public uint ChildFoldersCount { get; private set; }
        public uint TotalFilesCount { get; private set; }
        public uint TotalFoldersCount { get; private set; }
        public ulong TotalFileSize { get; private set; }
    }
}

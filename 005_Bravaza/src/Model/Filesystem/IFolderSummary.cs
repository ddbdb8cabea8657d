namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// An interface for available information about a folder and its contents
    /// </summary>
    public interface IFolderSummary
    {
        /// <summary>
        /// Counts are unsigned, and the size is a ulong so totals can exceed the uint range.
        /// </summary>
        uint ChildFilesCount { get; }
        uint ChildFoldersCount { get; }
        uint TotalFilesCount { get; }
        uint TotalFoldersCount { get; }
        ulong TotalFileSize { get; }
    }
}

/*
 * Per-file progress detail that extends JobResultBase, so each instance also records its own start
 * time and result fields.
 */
using System;
using Bravaza.Services;

namespace Bravaza.Model
{
    [Serializable]
    public class ReportProgressArgument : JobResultBase
    {
        public ReportProgressArgument()
        {
        }

        /// <summary>
        /// Copies the file counters, name, guid, size and indeterminate flag from a
        /// FileOperationProgress; the inherited result fields keep their defaults.
        /// </summary>
        public ReportProgressArgument(FileOperationProgress progress)
        {
            FileNumber = progress.FileNumber;
            TotalNumberOfFiles = progress.TotalNumberOfFiles;
            FileName = progress.FileName;
            FileGuid = progress.FileGuid;
            FileSize = progress.FileSize;
            IsIndeterminate = progress.IsIndeterminate;
        }

        public int FileNumber { get; set; }

        public int TotalNumberOfFiles { get; set; }

        public string FileName { get; set; }

        public string FileGuid { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// Nullable, so a report can leave the indeterminate state unspecified.
        /// </summary>
        public bool? IsIndeterminate { get; set; }
    }
}

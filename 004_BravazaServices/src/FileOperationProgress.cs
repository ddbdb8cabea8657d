/*
 * Holds progress data for one file in a batch operation, and bases equality and hashing on
 * FileName alone.
 */
namespace Bravaza.Services
{
    public class FileOperationProgress
    {
        public int FileNumber { get; set; }
        public int TotalNumberOfFiles { get; set; }
        public string FileName { get; set; }
        public string FileGuid { get; set; }
        public long FileSize { get; set; }
        public bool? IsIndeterminate { get; set; }

        public override bool Equals(object obj)
        {
            var f = obj as FileOperationProgress;
            return f != null && f.FileName == FileName;
        }

        /// <summary>
        /// This one is needed to work together with Equals
        /// </summary>
        public override int GetHashCode()
        {
            // Throws NullReferenceException when FileName is null, so a record must have a name
            // before it goes into a hashed collection.
            return FileName.GetHashCode();
        }
    }
}

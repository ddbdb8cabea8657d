namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// BravazaFile, SharedDotBravazaFile and VerifyDotBravaza all end in .bravaza but are
    /// distinct names. OfficeTempFileStart, OfficeTempFileEnd, PowerPointTempFileStart,
    /// PublisherTempFileStart and AccessLockFileEnd are fragments to test as a prefix or suffix,
    /// not whole names. ExcelTempFileLength is a length, not a name.
    /// </summary>
    public static class Filenames
    {
        /// <summary>
        /// Filename of the meta information of a shared folder.
        /// </summary>
        public const string BravazaFile = ".bravaza";

        /// <summary>
        /// Filename of the meta information of a shared folder.
        /// </summary>
        public const string SharedDotBravazaFile = ".shared.bravaza";

        /// <summary>
        /// Temporary file name that is used to check whether changes are allowed.
        /// </summary>
        public const string VerifyDotBravaza = ".verify.bravaza";

        /// <summary>
        /// Filename that might get uploaded (actually a Dropbox issue).
        /// </summary>
        public const string DotDropboxFile = ".dropbox";

        /// <summary>
        /// Filename that might get uploaded.
        /// </summary>
        public const string DesktopDotIni = "desktop.ini";

        /// <summary>
        /// Filename that might get uploaded (actually, a Macintosh issue).
        /// </summary>
        public const string DotDS_Store = ".DS_Store";

        /// <summary>
        /// Filename of the Pdf which explains how to get started with Bravaza.
        /// </summary>
        public const string GettingStarted = "Getting Started With Bravaza.pdf";

        /// <summary>
        /// Temphelp file start for Word, Excel, PowerPoint documents
        /// </summary>
        public const string OfficeTempFileStart = "~";

        /// <summary>
        /// Temphelp files end for Office documents
        /// </summary>
        public const string OfficeTempFileEnd = ".tmp";

        /// <summary>
        /// Filename length of a temporary Excel file.
        /// In windows in will be in the form of: "XXlll30.tmp".
        /// </summary>
        public const int ExcelTempFileLength = 8;
        /// <summary>
        /// Temphelp files start for PowerPoint documents
        /// </summary>
        public const string PowerPointTempFileStart = "ppt";
        /// <summary>
        /// Temphelp files start for Publisher documents
        /// </summary>
        public const string PublisherTempFileStart = "pub";

        /// <summary>
        /// Filename ending of Access database lock files
        /// </summary>
        public const string AccessLockFileEnd = ".laccdb";
    }
}

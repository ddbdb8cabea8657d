namespace Bravaza.Model.Synchronization
{
    /// <summary>
    /// Win32 error codes found in the low 16 bits of an IOException's HRESULT.
    /// </summary>
    public enum Win32ErrorCodes
    {
        /// <summary>
        /// The file is in use by another process.
        /// </summary>
        ERROR_SHARING_VIOLATION = 32,

        /// <summary>
        /// Another process has locked a portion of the file.
        /// </summary>
        ERROR_LOCK_VIOLATION = 33
    }
}

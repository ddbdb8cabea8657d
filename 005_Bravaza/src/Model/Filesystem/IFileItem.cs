/*
 * File entry adding size, encrypted size, type and checksum; SetChecksum and SetSize return an
 * IFileItem, allowing chained calls.
 */
namespace Bravaza.Model.Filesystem
{
    public interface IFileItem : IFilesystemObject
    {
        long Size { get; }
        long EncryptedSize { get; }
        string Extension { get; }
        string MimeType { get; }
        string Checksum { get; }
        long FileVersion { get; set; }
        IFileItem SetChecksum(string checksum);
        IFileItem SetSize(long length);
    }
}

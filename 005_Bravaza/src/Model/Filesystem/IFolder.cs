/*
 * Folder entry that can report whether it is a store's root.
 */
namespace Bravaza.Model.Filesystem
{
    public interface IFolder : IFilesystemObject
    {
        bool IsStoreRoot();
    }
}

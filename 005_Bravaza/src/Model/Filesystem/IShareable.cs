/*
 * Deletable item with a guid and a type that can be renamed.
 */
using Bravaza.Common;

namespace Bravaza.Model.Filesystem
{
    public interface IShareable : IDeletable
    {
        BravazaGuid Guid { get; }

        string Type { get; }

        void Rename(string newName);
    }
}

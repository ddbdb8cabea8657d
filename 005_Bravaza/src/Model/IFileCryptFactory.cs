using System.IO;

namespace Bravaza.Model
{
    public interface IFileCryptFactory
    {
        /// <summary>
        /// A new file crypt for the encrypted tree under encryptedRoot.
        /// </summary>
        IFileCrypt CreateFileCrypt(DirectoryInfo encryptedRoot);
    }
}

/*
 * Hands out FileCrypt objects for an encrypted root directory through a lazily created shared
 * factory.
 */
using System.IO;

namespace Bravaza.Model {
  public class FileCryptFactory : IFileCryptFactory {

    static IFileCryptFactory instance;

    public IFileCrypt CreateFileCrypt(DirectoryInfo encryptedRoot) {
      return new FileCrypt(encryptedRoot);
    }

    public static IFileCryptFactory Instance {
      get {
        // Created on first read, then reused.
        return instance ??
          (instance = new FileCryptFactory());
      }
    }
  }
}

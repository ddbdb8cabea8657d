using System.IO;
using Bravaza.Model;
using Bravaza.Model.Filesystem;
using log4net;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// Data context of the dialog shown when the encrypted folder holds another account's files.
    /// Delete removes those files, so the work folder is encrypted afresh; Merge keeps them, and
    /// the next synchronization runs over both. Either way the folder is then marked as the
    /// signed-in user's.
    /// </summary>
    public class WrongUserDialogVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WrongUserDialogVM));

        /// <summary>
        /// Deletes everything inside the encrypted folder; the folder itself stays.
        /// </summary>
        public void DeleteEncrypted()
        {
            DirectoryInfo encrypted = BravazaAppContextFactory.AppContext.LocalFsProvider.EncryptedDirectory;
            Log.InfoFormat("Deleting the content of the encrypted folder {0}", encrypted.FullName);

            foreach (FileInfo file in encrypted.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo directory in encrypted.GetDirectories())
            {
                directory.Delete(true);
            }
            MarkAsUsers();
        }

        public void Merge()
        {
            Log.Info("Keeping the encrypted files of the other account.");
            MarkAsUsers();
        }

        /// <summary>
        /// The verify file names the signed-in user, as AppBootstrapper.VerifyEncryptedAreaAccess
        /// reads it.
        /// </summary>
        private static void MarkAsUsers()
        {
            var context = BravazaAppContextFactory.AppContext;
            File.WriteAllText(Path.Combine(context.LocalFsProvider.EncryptedDirectory.FullName, Filenames.VerifyDotBravaza), context.CurrentUser.Guid.ToString());
        }
    }
}

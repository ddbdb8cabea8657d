using System.IO;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.CloudProvider.CloudConnect;
using Bravaza.Model.Filesystem;
using Bravaza.Tests.Services;
using Bravaza.Tests.Startup;
using Bravaza.Tests.Sync;
using Bravaza.Tests.Users;
using Xunit;
using ZenneRo.ViewModels;

namespace Bravaza.Tests.Ui
{
    /// <summary>
    /// The wrong-user dialog's Merge and Delete, on an encrypted folder in Dropbox that another
    /// account has marked as its own.
    /// </summary>
    [Collection("AppData")]
    public class WrongUserDialogTests : TempAppData
    {
        [Fact]
        public void MergeKeepsAndDeleteRemovesTheOtherAccountsFilesAndBothMakeTheFolderTheUsers()
        {
            UserTests.Run(() =>
            {
                UserTests.SignUp("wes@example.com");
                UserTests.SignIn("wes@example.com");
                DropboxProviderTests.Install(SyncTests.Dir("Dropbox"));
                var context = BravazaAppContextFactory.AppContext;
                context.LocalFsProvider = new DropboxProvider();
                context.LocalFsProvider.Initialize();
                var encrypted = context.LocalFsProvider.EncryptedDirectory.FullName;
                var otherFile = Path.Combine(encrypted, "0123456789.bravaza");
                var verifyFile = Path.Combine(encrypted, Filenames.VerifyDotBravaza);
                File.WriteAllText(otherFile, "the other account's file");

                // AppBootstrapper.VerifyEncryptedAreaAccess, which does not load under Mono, takes
                // the folder as the user's when the verify file names him.
                foreach (var delete in new[] { false, true })
                {
                    File.WriteAllText(verifyFile, new BravazaGuid().ToString());
                    if (delete)
                    {
                        new WrongUserDialogVM().DeleteEncrypted();
                    }
                    else
                    {
                        new WrongUserDialogVM().Merge();
                    }
                    Assert.Equal(context.CurrentUser.Guid.ToString(), File.ReadAllText(verifyFile));
                    Assert.Equal(!delete, File.Exists(otherFile));
                }
            });
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Bravaza.Common;
using Bravaza.Model;
using Bravaza.Model.CloudProvider.CloudConnect;
using Bravaza.Model.Sharing;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Tests.Browser;
using Bravaza.Tests.Services;
using Bravaza.Tests.Startup;
using Bravaza.Tests.Sync;
using Bravaza.Tests.Users;
using CefSharp.WinForms;
using Xunit;
using ZenneRo;
using ZenneRo.Dialogs;

namespace Bravaza.Tests.Sharing
{
    /// <summary>
    /// The share jobs of two or three users on the stand-in server, each user's program on a
    /// computer of its own (UserTests.OnComputer, named after the user) in a run as the user
    /// tests have it.
    /// </summary>
    [Collection("AppData")]
    public class ShareTests : TempAppData
    {
        private static readonly string Plan = Path.Combine("Team", "plan.txt");
        private static readonly string ClubPlan = Path.Combine("Club", "plan.txt");

        /// <summary>
        /// The user's program on the computer a part runs on.
        /// </summary>
        private static UserProgram _program;

        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// A user's program on his computer: signed in, the encrypted folder inside the Dropbox
        /// folder that Dropbox's host.db names (the run's shared folder), and synchronizing
        /// through Synchronizer.Init while it runs.
        /// </summary>
        private sealed class UserProgram
        {
            public UserProgram()
            {
                UserTests.SignIn(AppDomain.CurrentDomain.FriendlyName + "@example.com");
                DropboxProviderTests.Install(new DirectoryInfo((string)AppDomain.CurrentDomain.GetData("shared")));
                Context.LocalFsProvider = new DropboxProvider();
                Context.LocalFsProvider.Initialize();
                Context.BravazaPath = SyncTests.Dir("plain");
                Device = new Device(Context.BravazaPath, Context.LocalFsProvider.EncryptedDirectory);
            }

            public Device Device { get; private set; }

            public ShareHandler ShareHandler { get; private set; }

            public ShareFactory ShareFactory { get; private set; }

            /// <summary>
            /// Starts the program of this computer's user, signing him in the first time.
            /// </summary>
            public static UserProgram Start()
            {
                _program = _program ?? new UserProgram();
                _program.Device.Start();
                _program.ShareFactory = (ShareFactory)_program.Device.Synchronizer.ShareFactory;
                _program.ShareHandler = new ShareHandler(_program.ShareFactory, _program.Device.PlainRoot, _program.Device.EncryptedRoot);
                return _program;
            }

            public void Stop()
            {
                Device.Stop();
            }

            /// <summary>
            /// Opens the share dialog on the folder as the shell extension does. The dialog runs
            /// on the WPF dispatcher, which Mono lacks (the first call misses WPF's assembly, later
            /// ones the App type): the call ends there with the handler prepared, and the test
            /// then does what the dialog does.
            /// </summary>
            public IShareHandler OpenShareDialog(string path)
            {
                var wpfMissing = Record.Exception(() => ShareHandler.InvokeShareWindow(new DirectoryInfo(Device.Plain(path)), IntPtr.Zero));
                Assert.True(wpfMissing is FileNotFoundException || wpfMissing is TypeLoadException, wpfMissing?.ToString());
                return ShareHandler;
            }

            /// <summary>
            /// Shares the folder with the addresses as the dialog does, and waits until its items
            /// are in the new store.
            /// </summary>
            public void Share(string path, params string[] addresses)
            {
                var done = new ManualResetEvent(false);
                ShareFactory.CreateShareCompleted += (sender, args) => done.Set();
                var dialog = OpenShareDialog(path);
                Assert.NotNull(dialog.PrepareShare());
                dialog.UpdateSharingList(Addresses(addresses));
                Assert.True(done.WaitOne(60000));
            }

            /// <summary>
            /// ShareFactory's share-icon check, which its timer runs after a minute.
            /// </summary>
            public void CheckShareIcons()
            {
                typeof(ShareFactory).GetMethod("ShareIconCheck", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ShareFactory, new object[] { null });
            }

            /// <summary>
            /// The store named in the encrypted folder's .shared.bravaza.
            /// </summary>
            public BravazaGuid SharedStore(string path)
            {
                return new BravazaGuid(File.ReadAllText(Path.Combine(Device.EncryptedPath(path), ".shared.bravaza")).Split(' ')[0]);
            }

            /// <summary>
            /// Writes the file in a new folder and waits until it is encrypted.
            /// </summary>
            public void WriteInFolder(string path, string text)
            {
                Directory.CreateDirectory(Device.Plain(Path.GetDirectoryName(path)));
                Device.Write(path, text);
                Device.Eventually(() => Device.EncryptedPath(path) != null);
            }
        }

        private static Collection<MailAddress> Addresses(params string[] addresses)
        {
            return new Collection<MailAddress>(addresses.Select(a => new MailAddress(a)).ToList());
        }

        private static DirectoryInfo NewDropbox()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N"), "Dropbox"));
        }

        [Fact]
        public void ASharedFolderMovesIntoItsStoreAndReachesTheInvitedUsersWithItsShareIcon()
        {
            UserTests.Run(() =>
            {
                var dropbox = NewDropbox();
                try
                {
                    new[] { "rita", "sam", "tom" }.ToList().ForEach(user => UserTests.SignUp(user + "@example.com"));
                    UserTests.OnComputer("rita", dropbox.FullName, () =>
                    {
                        var rita = UserProgram.Start();
                        rita.WriteInFolder(Plan, "the plan");
                        var oldDir = rita.Device.EncryptedPath("Team");

                        rita.Share("Team", "sam@example.com", "nobody@example.com");
                        var storeGuid = rita.Device.Item("Team").StoreGuid;
                        Assert.NotEqual(Context.CurrentUser.OwnStore.StoreGuid, storeGuid);
                        Assert.Equal(storeGuid, rita.SharedStore("Team"));
                        Assert.Equal(storeGuid, rita.Device.Item(Plan).StoreGuid);
                        Assert.False(Directory.Exists(oldDir));

                        // The dialog on the share again: addresses of participants are not added twice.
                        var dialog = rita.OpenShareDialog("Team");
                        Assert.NotNull(dialog.PrepareShare());
                        dialog.UpdateSharingList(Addresses("sam@example.com", "tom@example.com"));
                        Assert.Equal(3, Context.CurrentUser.GetStore(storeGuid, true).StoreUsers.Count);

                        var desktopIni = Path.Combine(rita.Device.Plain("Team"), "desktop.ini");
                        Assert.False(File.Exists(desktopIni));
                        rita.CheckShareIcons();
                        Assert.True(File.Exists(desktopIni));
                        var team = new DirectoryInfo(rita.Device.Plain("Team"));
                        team.Attributes &= ~FileAttributes.ReadOnly;
                        rita.CheckShareIcons();
                        team.Refresh();
                        Assert.True(team.Attributes.HasFlag(FileAttributes.ReadOnly));
                        rita.Stop();
                    });

                    foreach (var user in new[] { "sam", "tom" })
                    {
                        UserTests.OnComputer(user, dropbox.FullName, () =>
                        {
                            var program = UserProgram.Start();
                            Device.Eventually(() => program.Device.Read(Plan) == "the plan");
                            Assert.Equal(program.SharedStore("Team"), program.Device.Item("Team").StoreGuid);
                            program.Stop();
                        });
                    }
                }
                finally
                {
                    dropbox.Parent.Delete(true);
                }
            });
        }

        [Fact]
        public void ParticipantsLeaveKeepingOrDroppingTheFilesAndTheOwnerUnsharesForEveryone()
        {
            UserTests.Run(() =>
            {
                var dropbox = NewDropbox();
                try
                {
                    new[] { "rita", "sam", "tom" }.ToList().ForEach(user => UserTests.SignUp(user + "@example.com"));
                    UserTests.OnComputer("rita", dropbox.FullName, () =>
                    {
                        var rita = UserProgram.Start();
                        rita.WriteInFolder(Plan, "the plan");
                        rita.WriteInFolder(ClubPlan, "the plan");
                        rita.Share("Team", "sam@example.com", "tom@example.com");
                        rita.Share("Club", "sam@example.com");
                        rita.Stop();
                    });

                    // Tom's Dropbox holds its own copy of the shared folders, so that the files
                    // his program deletes when he leaves are gone from his Dropbox only.
                    var tomDropbox = dropbox.Parent.CreateSubdirectory("tom-Dropbox");
                    new DirectoryInfo(Path.Combine(dropbox.FullName, "Bravaza")).CopyDirectory(Path.Combine(tomDropbox.FullName, "Bravaza"));
                    UserTests.OnComputer("tom", tomDropbox.FullName, () =>
                    {
                        var tom = UserProgram.Start();
                        Device.Eventually(() => tom.Device.Read(Plan) == "the plan");
                        var team = tom.Device.Item("Team").StoreGuid;
                        tom.OpenShareDialog("Team").LeaveShare(false);
                        Assert.False(Directory.Exists(tom.Device.Plain("Team")));
                        Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(team, true));
                        tom.Stop();
                    });

                    UserTests.OnComputer("sam", dropbox.FullName, () =>
                    {
                        var sam = UserProgram.Start();
                        Device.Eventually(() => sam.Device.Read(Plan) == "the plan" && sam.Device.Read(ClubPlan) == "the plan");
                        AppDomain.CurrentDomain.SetData("club", sam.Device.Item("Club").StoreGuid.ToString());
                        sam.OpenShareDialog("Team").LeaveShare(true);
                        Assert.Equal(Context.CurrentUser.OwnStore.StoreGuid, sam.Device.Item(Plan).StoreGuid);
                        Assert.Equal("the plan", sam.Device.Read(Plan));
                        sam.Stop();
                    });

                    UserTests.OnComputer("rita", dropbox.FullName, () =>
                    {
                        var rita = UserProgram.Start();
                        Assert.Single(Context.CurrentUser.GetStore(rita.Device.Item("Team").StoreGuid, true).StoreUsers);
                        var club = rita.Device.Item("Club").StoreGuid;
                        rita.OpenShareDialog("Club").Unshare(true);
                        Assert.Equal(Context.CurrentUser.OwnStore.StoreGuid, rita.Device.Item(ClubPlan).StoreGuid);
                        Assert.False(File.Exists(Path.Combine(rita.Device.EncryptedPath("Club"), ".shared.bravaza")));
                        Assert.Equal("the plan", rita.Device.Read(ClubPlan));
                        Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(club, true));
                        rita.Stop();
                    });

                    // The partaker's program drops the items of the store that is gone and leaves
                    // the plain files alone.
                    UserTests.OnComputer("sam", dropbox.FullName, () =>
                    {
                        var sam = UserProgram.Start();
                        Device.Eventually(() => sam.Device.Item("Club") == null);
                        Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(new BravazaGuid((string)AppDomain.CurrentDomain.GetData("club")), true));
                        sam.Stop();
                    });
                }
                finally
                {
                    dropbox.Parent.Delete(true);
                }
            });
        }

        /// <summary>
        /// The share dialog, made as InvokeShareWindow makes it once it has prepared the handler:
        /// Dropbox's share page, read by the form's interpreter, drives the share handler.
        /// </summary>
        [Fact]
        public void TheShareDialogsInviteAndUnshareReachTheStoreAndTheFolders()
        {
            UserTests.Run(() =>
            {
                var dropbox = NewDropbox();
                try
                {
                    UserTests.SignUp("vera@example.com");
                    UserTests.SignUp("walt@example.com");
                    UserTests.OnComputer("vera", dropbox.FullName, () =>
                    {
                        var uiContext = SynchronizationContext.Current;
                        try
                        {
                            var vera = UserProgram.Start();
                            vera.WriteInFolder(Plan, "the plan");
                            var shared = new ManualResetEvent(false);
                            vera.ShareFactory.CreateShareCompleted += (sender, args) => shared.Set();

                            // The form is made and shown on a Windows Forms thread; the test's own
                            // server calls then run without that context, which Mono's web client
                            // would post to while the thread waits for the answer.
                            SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                            var form = new BrowserForm(vera.OpenShareDialog("Team"), new MailAddress("vera@example.com"), "Team", true, true);
                            form.Show();
                            SynchronizationContext.SetSynchronizationContext(uiContext);
                            var webView = form.Controls.OfType<System.Windows.Forms.ToolStripContainer>().Single().ContentPanel.Controls.OfType<WebView>().Single();
                            Pump(() => webView.Address != null && webView.Address.Contains("?share=1"));
                            Page(webView, "invite_more", "emails=walt%40example.com%2C%20nobody%40example.com&custom_message=");
                            Pump(() => shared.WaitOne(0));
                            var storeGuid = vera.Device.Item("Team").StoreGuid;
                            Assert.Equal(storeGuid, vera.Device.Item(Plan).StoreGuid);
                            Assert.Equal(storeGuid, vera.SharedStore("Team"));
                            Assert.Equal(2, Context.CurrentUser.GetStore(storeGuid, true).StoreUsers.Count);

                            Page(webView, "unshare", "keep_files=true");
                            Pump(() => form.IsDisposed && Context.CurrentUser.OwnStore.StoreGuid.Equals(vera.Device.Item(Plan).StoreGuid));
                            Assert.False(File.Exists(Path.Combine(vera.Device.EncryptedPath("Team"), ".shared.bravaza")));
                            Assert.Equal("the plan", vera.Device.Read(Plan));
                            Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(storeGuid, true));
                            vera.Stop();
                        }
                        finally
                        {
                            SynchronizationContext.SetSynchronizationContext(uiContext);
                        }
                    });
                }
                finally
                {
                    dropbox.Parent.Delete(true);
                }
            });
        }

        /// <summary>
        /// Runs the form's messages until the condition holds.
        /// </summary>
        private static void Pump(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(() => { System.Windows.Forms.Application.DoEvents(); return condition(); }, 90000));
        }

        /// <summary>
        /// A request of Dropbox's share page and its answer, as the browser reports them on its
        /// own thread while the form's messages run.
        /// </summary>
        private static void Page(WebView webView, string action, string body)
        {
            var url = "https://www.dropbox.com/share_ajax/" + action;
            var browser = new Thread(() =>
            {
                webView.RequestHandler.OnBeforeResourceLoad(webView, new DropboxShareInterpreterTests.PageRequest { Method = "POST", Url = url, Body = body });
                webView.RequestHandler.OnResourceResponse(webView, url, 200, "OK", "text/plain", null);
            });
            browser.Start();
            Pump(() => !browser.IsAlive);
        }

        /// <summary>
        /// The steps of MainWindow.JoinStoreClick for the typed key.
        /// </summary>
        private static Store Join(string receivedKey)
        {
            string secret = receivedKey.Replace(" ", String.Empty).Trim().ToLower();
            var key = Encoding.ASCII.GetBytes(secret);
            var saltString = Convert.ToBase64String(SHA1.Create().ComputeHash(key));
            var storeSecrets = Store.GetSecrets(saltString);
            Assert.NotEmpty(storeSecrets);
            var cryptoService = RSACryptoService.CreateFromKeyContainer(storeSecrets.Last().KeyContainer, secret);
            var signature = cryptoService.Sign(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(saltString)));
            return Store.JoinStore(storeSecrets[0].StoreGuid, secret, key, signature, storeSecrets);
        }

        [Fact]
        public void AStoreSharedWithAnyoneIsJoinedWithItsKeyOnce()
        {
            UserTests.Run(() =>
            {
                new[] { "olga", "pete", "quin" }.ToList().ForEach(user => UserTests.SignUp(user + "@example.com"));
                var store = UserTests.OnComputer("olga", null, () =>
                {
                    UserTests.SignIn("olga@example.com");
                    var own = Store.Create(new IUser[0], new BravazaGuid());
                    Context.CurrentUser.AddStore(own);

                    // MainWindow.ShareWithAnyoneClick, for a key typed with spaces and capitals.
                    string secret = "Abcd Efgh Ijkl Mnop".Replace(" ", String.Empty).Trim().ToLower();
                    var salt = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(secret)));
                    Assert.True(own.AddSecrets(salt, own.CreateSecrets(Encoding.ASCII.GetBytes(secret))));
                    Assert.False(own.AddSecrets(salt, own.CreateSecrets(Encoding.ASCII.GetBytes(secret))));
                    AppDomain.CurrentDomain.SetData("result", own.StoreGuid + " " + own.OwnerGuid);
                });

                UserTests.OnComputer("pete", store, () =>
                {
                    UserTests.SignIn("pete@example.com");
                    var shared = ((string)AppDomain.CurrentDomain.GetData("shared")).Split(' ');
                    Assert.Empty(Store.GetSecrets(Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("guessed")))));
                    var joined = Join("ABCD EFGH IJKL MNOP");
                    Assert.Equal(new BravazaGuid(shared[0]), joined.StoreGuid);
                    Assert.Equal(new BravazaGuid(shared[1]), joined.OwnerGuid);
                    Assert.Single(Context.CurrentUser.GetStore(joined.StoreGuid).CreateSecrets(new byte[] { 7 }));
                });

                UserTests.OnComputer("quin", null, () =>
                {
                    UserTests.SignIn("quin@example.com");
                    Assert.Equal(3019, Assert.Throws<FaultException>(() => Join("abcdefghijklmnop")).Code);
                });
            });
        }
    }
}

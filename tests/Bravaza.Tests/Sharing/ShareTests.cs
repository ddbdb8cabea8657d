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
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Sharing;
using Bravaza.Model.Exceptions;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Tests.Browser;
using Bravaza.Tests.Services;
using Bravaza.Tests.Sync;
using Bravaza.Tests.Users;
using CefSharp.WinForms;
using Xunit;
using ZenneRo;
using ZenneRo.Dialogs;

namespace Bravaza.Tests.Sharing
{
    /// <summary>
    /// The share jobs of two or three users on the stand-in server, each a run of the program as
    /// the user tests have it.
    /// </summary>
    [Collection("AppData")]
    public class ShareTests : TempAppData
    {
        private static readonly string Plan = Path.Combine("Team", "plan.txt");

        private static IBravazaAppContext Context
        {
            get { return BravazaAppContextFactory.AppContext; }
        }

        /// <summary>
        /// A user's program on this computer: its work folder and database on the Dropbox folder
        /// all users share, signed in and synchronizing through Synchronizer.Init while it runs.
        /// Two programs in one run take turns, as LocalDB and the signed-in user are one each.
        /// </summary>
        private sealed class UserProgram
        {
            private readonly string _email;
            private readonly DirectoryInfo _plainRoot;
            private readonly DirectoryInfo _encryptedRoot;
            private readonly DirectoryInfo _dbDir;

            public UserProgram(string email, DirectoryInfo dropbox)
            {
                _email = email;
                UserTests.SignUp(email);
                _plainRoot = dropbox.Parent.CreateSubdirectory(email);
                _encryptedRoot = dropbox.CreateSubdirectory("Bravaza");
                _dbDir = dropbox.Parent.CreateSubdirectory(email + "-db");
            }

            public Device Device { get; private set; }

            public ShareHandler ShareHandler { get; private set; }

            public ShareFactory ShareFactory { get; private set; }

            public void Start()
            {
                UserTests.SignIn(_email);
                Device = new Device(_plainRoot, _encryptedRoot, _dbDir);
                Context.BravazaPath = Device.PlainRoot;
                Context.LocalFsProvider = new Dropbox(Device.EncryptedRoot.Parent);
                Device.Start();
                ShareFactory = (ShareFactory)Device.Synchronizer.ShareFactory;
                ShareHandler = new ShareHandler(ShareFactory, Device.PlainRoot, Device.EncryptedRoot);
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
        }

        private static Collection<MailAddress> Addresses(params string[] addresses)
        {
            return new Collection<MailAddress>(addresses.Select(a => new MailAddress(a)).ToList());
        }

        /// <summary>
        /// The Dropbox folder, always in the cloud.
        /// </summary>
        private sealed class Dropbox : ILocalFileSystemProvider
        {
            public Dropbox(DirectoryInfo root)
            {
                RootDirectory = root;
            }

            public event EventHandler Installed { add { } remove { } }
            public DirectoryInfo RootDirectory { get; private set; }
            public DirectoryInfo EncryptedDirectory { get { throw new NotSupportedException(); } }
            public bool IsProviderInstalled { get { return true; } }
            public void Initialize() { throw new NotSupportedException(); }
            public void SetEncryptedDirectoryName(string directoryName) { throw new NotSupportedException(); }
            public void MoveSharedToMeFolderIntoBravaza(object sender = null) { throw new NotSupportedException(); }
            public bool IsProviderReadyToUse() { return true; }
            public bool AssertAvailableInCloud(DirectoryInfo dir) { return true; }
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
                    var rita = new UserProgram("rita@example.com", dropbox);
                    var sam = new UserProgram("sam@example.com", dropbox);
                    var tom = new UserProgram("tom@example.com", dropbox);
                    rita.Start();
                    Directory.CreateDirectory(rita.Device.Plain("Team"));
                    rita.Device.Write(Plan, "the plan");
                    Device.Eventually(() => rita.Device.EncryptedPath(Plan) != null);
                    var oldDir = rita.Device.EncryptedPath("Team");

                    rita.Share("Team", "sam@example.com", "nobody@example.com");
                    var storeGuid = rita.Device.Item("Team").StoreGuid;
                    Assert.NotEqual(Context.CurrentUser.OwnStore.StoreGuid, storeGuid);
                    Assert.StartsWith(storeGuid + " ", File.ReadAllText(Path.Combine(rita.Device.EncryptedPath("Team"), ".shared.bravaza")));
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

                    foreach (var user in new[] { sam, tom })
                    {
                        user.Start();
                        Device.Eventually(() => user.Device.Read(Plan) == "the plan");
                        Assert.Equal(storeGuid, user.Device.Item("Team").StoreGuid);
                        user.Stop();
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
                    var rita = new UserProgram("rita@example.com", dropbox);
                    var sam = new UserProgram("sam@example.com", dropbox);
                    var tomDropbox = dropbox.Parent.CreateSubdirectory("tom-Dropbox");
                    var tom = new UserProgram("tom@example.com", tomDropbox);
                    var clubPlan = Path.Combine("Club", "plan.txt");
                    rita.Start();
                    foreach (var plan in new[] { Plan, clubPlan })
                    {
                        Directory.CreateDirectory(rita.Device.Plain(Path.GetDirectoryName(plan)));
                        rita.Device.Write(plan, "the plan");
                        Device.Eventually(() => rita.Device.EncryptedPath(plan) != null);
                    }
                    rita.Share("Team", "sam@example.com", "tom@example.com");
                    rita.Share("Club", "sam@example.com");
                    var team = rita.Device.Item("Team").StoreGuid;
                    var club = rita.Device.Item("Club").StoreGuid;
                    rita.Stop();

                    // Tom's Dropbox holds its own copy of the shared folders, so that the files
                    // his program deletes when he leaves are gone from his Dropbox only.
                    rita.Device.EncryptedRoot.CopyDirectory(Path.Combine(tomDropbox.FullName, "Bravaza"));
                    tom.Start();
                    Device.Eventually(() => tom.Device.Read(Plan) == "the plan");
                    tom.OpenShareDialog("Team").LeaveShare(false);
                    Assert.False(Directory.Exists(tom.Device.Plain("Team")));
                    Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(team, true));
                    tom.Stop();

                    sam.Start();
                    Device.Eventually(() => sam.Device.Read(Plan) == "the plan" && sam.Device.Read(clubPlan) == "the plan");
                    sam.OpenShareDialog("Team").LeaveShare(true);
                    Assert.Equal(Context.CurrentUser.OwnStore.StoreGuid, sam.Device.Item(Plan).StoreGuid);
                    Assert.Equal("the plan", sam.Device.Read(Plan));
                    sam.Stop();

                    rita.Start();
                    Assert.Single(Context.CurrentUser.GetStore(team, true).StoreUsers);
                    rita.OpenShareDialog("Club").Unshare(true);
                    Assert.Equal(Context.CurrentUser.OwnStore.StoreGuid, rita.Device.Item(clubPlan).StoreGuid);
                    Assert.False(File.Exists(Path.Combine(rita.Device.EncryptedPath("Club"), ".shared.bravaza")));
                    Assert.Equal("the plan", rita.Device.Read(clubPlan));
                    Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(club, true));
                    rita.Stop();

                    // The partaker's program drops the items of the store that is gone and leaves
                    // the plain files alone.
                    sam.Start();
                    Device.Eventually(() => sam.Device.Item("Club") == null);
                    Assert.Throws<StoreNotFoundException>(() => Context.CurrentUser.GetStore(club, true));
                    sam.Stop();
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
                var uiContext = SynchronizationContext.Current;
                try
                {
                    var vera = new UserProgram("vera@example.com", dropbox);
                    new UserProgram("walt@example.com", dropbox);
                    vera.Start();
                    Directory.CreateDirectory(vera.Device.Plain("Team"));
                    vera.Device.Write(Plan, "the plan");
                    Device.Eventually(() => vera.Device.EncryptedPath(Plan) != null);
                    var shared = new ManualResetEvent(false);
                    vera.ShareFactory.CreateShareCompleted += (sender, args) => shared.Set();

                    // The form is made and shown on a Windows Forms thread; the test's own server calls
                    // then run without that context, which Mono's web client would post to while
                    // the thread waits for the answer.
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
                    Assert.StartsWith(storeGuid + " ", File.ReadAllText(Path.Combine(vera.Device.EncryptedPath("Team"), ".shared.bravaza")));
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
                UserTests.SignUp("olga@example.com");
                UserTests.SignUp("pete@example.com");
                UserTests.SignUp("quin@example.com");
                UserTests.SignIn("olga@example.com");
                var store = Store.Create(new IUser[0], new BravazaGuid());
                Context.CurrentUser.AddStore(store);

                // MainWindow.ShareWithAnyoneClick, for a key typed with spaces and capitals.
                string secret = "Abcd Efgh Ijkl Mnop".Replace(" ", String.Empty).Trim().ToLower();
                var salt = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(secret)));
                Assert.True(store.AddSecrets(salt, store.CreateSecrets(Encoding.ASCII.GetBytes(secret))));
                Assert.False(store.AddSecrets(salt, store.CreateSecrets(Encoding.ASCII.GetBytes(secret))));

                UserTests.SignIn("pete@example.com");
                Assert.Empty(Store.GetSecrets(Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("guessed")))));
                var joined = Join("ABCD EFGH IJKL MNOP");
                Assert.Equal(store.StoreGuid, joined.StoreGuid);
                Assert.Equal(store.OwnerGuid, joined.OwnerGuid);
                Assert.Single(Context.CurrentUser.GetStore(store.StoreGuid).CreateSecrets(new byte[] { 7 }));

                UserTests.SignIn("quin@example.com");
                Assert.Equal(3019, Assert.Throws<FaultException>(() => Join("abcdefghijklmnop")).Code);
            });
        }
    }
}

/*
 * Drives DropboxShareInterpreter against a live WebView by handing it page requests and responses
 * directly, then checks which share-handler and share-UI calls it made. One Recorder serves as
 * both handler and UI and notes each call as a name plus its arguments. Tests compare that list,
 * or wait for an entry that may be noted only after Answer returns. Open must run first in each
 * test: it brings the view up, hooks the load event, initializes the interpreter and clears the
 * recorder. After that, the list holds only calls caused by the test's own requests, answers and
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Windows.Forms;
using Bravaza.Model.Sharing;
using CefSharp;
using CefSharp.WinForms;
using Xunit;
using ZenneRo.Browser;
using Resources = ZenneRo.Properties.Resources;

namespace Bravaza.Tests.Browser
{
    /// <summary>
    /// The share dialog's reading of Dropbox's share page: the requests the page sends reach the
    /// share handler and the share UI. Needs a display (Windows Forms).
    /// </summary>
    public class DropboxShareInterpreterTests : IDisposable
    {
        /// <summary>
        /// Each share action's URL is this prefix plus the action name, such as invite_more,
        /// kick_user, leave or unshare.
        /// </summary>
        private const string ShareAjax = "https://www.dropbox.com/share_ajax/";
        /// <summary>
        /// The view must show this address after Initialize. The tests also expect the view to be
        /// back on it after loading a page the interpreter refuses.
        /// </summary>
        private const string SharePage = "https://www.dropbox.com/home/EncryptedName?share=1";
        /// <summary>
        /// xUnit builds a new test object for each test, so every test gets its own view, and
        /// Dispose frees it.
        /// </summary>
        private readonly WebView _webView = new WebView(null, new BrowserSettings());
        /// <summary>
        /// Passed as both the share handler and the share UI, so one list holds every call in the
        /// order it came.
        /// </summary>
        private readonly Recorder _calls = new Recorder();

        public void Dispose()
        {
            _webView.Dispose();
        }

        /// <summary>
        /// Joined as BrowserForm joins them; the share page is loaded once the view is up.
        /// </summary>
        private DropboxShareInterpreter Open(bool isShareOwner)
        {
            // Brings the view up before the interpreter exists, so Initialize can load the share
            // page into it.
            _webView.CreateControl();
            var interpreter = new DropboxShareInterpreter(_webView, new MailAddress("me@example.com"), true, isShareOwner, _calls, _calls);
            // Hooked before Initialize. Every later _webView.Load in a test reaches the
            // interpreter through this event; the login test's NotifyLoginRedirect depends on it.
            _webView.LoadCompleted += interpreter.WebViewOnLoadCompleted;
            Assert.True(interpreter.Initialize());
            Assert.Equal(SharePage, _webView.Address);
            // Drops whatever opening recorded, so each test's assertions start from an empty list.
            _calls.Clear();
            return interpreter;
        }

        /// <summary>
        /// Sends a request as the page would; true when the interpreter stops it.
        /// </summary>
        private bool Send(DropboxShareInterpreter interpreter, string method, string url, string body, PageRequest request = null)
        {
            // A caller that passes its own request can read the body afterwards to see how the
            // interpreter rewrote it.
            request = request ?? new PageRequest();
            request.Method = method;
            request.Url = url;
            request.Body = body;
            // True means the interpreter stopped the request; false means the request goes on,
            // possibly with a changed body.
            return interpreter.OnBeforeResourceLoad(_webView, request);
        }

        private void Answer(DropboxShareInterpreter interpreter, string url, int status)
        {
            // Only the URL and status vary. The remaining response fields are fixed: empty text,
            // text/plain and null.
            interpreter.OnResourceResponse(_webView, url, status, "", "text/plain", null);
        }

        [Fact]
        public void Invite_RewritesTheRequestAndUpdatesTheSharingListOnSuccess()
        {
            var interpreter = Open(true);
            var invite = new PageRequest();

            // The invite goes on, but with a changed body. The comment-addition resource, escaped
            // with Uri.EscapeUriString, is appended to custom_message, and
            // allow_other_members_to_share=all becomes me.
            Assert.False(Send(interpreter, "POST", ShareAjax + "invite_more", "emails=ann%40example.com%2C%20bob%40example.com&custom_message=hi&allow_other_members_to_share=all", invite));
            Assert.Equal("emails=ann%40example.com%2C%20bob%40example.com&custom_message=hi" + Uri.EscapeUriString(Resources.BrowserBravazaCommentAddition) + "&allow_other_members_to_share=me", invite.Body);
            Assert.Contains("NotifyMemberInviteRestrictions", _calls.Names);
            // Rewriting the request alone does not mark the share as changed; the 200 answer does.
            Assert.False(interpreter.HasShareChanged);

            Answer(interpreter, ShareAjax + "invite_more", 200);
            // The URL-encoded emails list "ann%40example.com%2C%20bob%40example.com" reaches the
            // handler decoded and split into two addresses.
            _calls.WaitFor("UpdateSharingList ann@example.com,bob@example.com");
            Assert.Contains("NotifyShareChanged", _calls.Names);
            Assert.True(interpreter.HasShareChanged);
        }

        [Fact]
        public void KickUnshareAndLeave_ReachTheShareHandlerWithTheKeepFilesChoice()
        {
            var owner = Open(true);
            Send(owner, "POST", ShareAjax + "kick_user", "user_id=7&keep_files=true");
            // The first kick fails with 500 and leaves nothing in the list. The second kick,
            // answered 200, is the only one recorded.
            Answer(owner, ShareAjax + "kick_user", 500);
            Send(owner, "POST", ShareAjax + "kick_user", "user_id=7&keep_files=true");
            Answer(owner, ShareAjax + "kick_user", 200);
            // NotifyShareChanged comes before NotifyRemoveUser, and keep_files=true arrives as
            // True.
            Assert.Equal(new[] { "NotifyShareChanged", "NotifyRemoveUser True" }, _calls.Names);

            _calls.Clear();
            // Loading another page records nothing, and the view ends up back on SharePage, as
            // checked below.
            _webView.Load("https://www.dropbox.com/home");
            // An owner's leave is stopped outright, with no answer needed.
            Assert.True(Send(owner, "POST", ShareAjax + "leave", "keep_files=true"));
            Assert.Equal(new[] { "NotifyOwnerCannotLeaveShare" }, _calls.Names);
            Assert.Equal(SharePage, _webView.Address);

            Send(owner, "POST", ShareAjax + "unshare", "keep_files=false");
            Answer(owner, ShareAjax + "unshare", 200);
            // keep_files=false becomes Unshare False, and the dialog is closed.
            _calls.WaitFor("Unshare False");
            Assert.Contains("CloseDialog", _calls.Names);

            _calls.Clear();
            // A second interpreter on the same view, this time for a member rather than the owner.
            var member = Open(false);
            // Upper-case TRUE still comes through as True.
            Send(member, "POST", ShareAjax + "leave", "keep_files=TRUE");
            Answer(member, ShareAjax + "leave", 200);
            _calls.WaitFor("LeaveShare True");
            Assert.Contains("CloseDialog", _calls.Names);
        }

        [Fact]
        public void ShareOptions_SentAgainBeforeItsAnswerSetsTheHeaderOnce()
        {
            var interpreter = Open(true);
            const string shareOptions = "https://www.dropbox.com/share_options/EncryptedName";
            // Both sends go on, and two answers follow. The header is set only once.
            Assert.False(Send(interpreter, "POST", shareOptions, ""));
            Assert.False(Send(interpreter, "POST", shareOptions, ""));
            Answer(interpreter, shareOptions, 200);
            Answer(interpreter, shareOptions, 200);
            Assert.Equal(new[] { "SetShareHeader" }, _calls.Names);
        }

        [Fact]
        public void Login_WithAnotherAddressAsksForTheAliasAndReportsItsFailure()
        {
            var interpreter = Open(true);
            _webView.Load("https://www.dropbox.com/login?cont=home");
            // Loading the login address is reported as a redirect.
            Assert.Equal(new[] { "NotifyLoginRedirect" }, _calls.Names);

            _calls.Clear();
            // The dialog's own address in a different case, ME%40example.com, is let through
            // without any alias calls.
            Assert.False(Send(interpreter, "POST", "https://www.dropbox.com/ajax_login", "login_email=ME%40example.com&login_password=x"));
            Assert.DoesNotContain(_calls.Names, name => name.Contains("Alias"));

            // Makes AddEmailAlias throw after noting its call, so the failure path runs.
            _calls.AliasFailure = new InvalidOperationException("refused");
            // A login with another address is stopped. The handler is asked whether the user has
            // that address, and Recorder answers false, so adding it as an alias is attempted.
            Assert.True(Send(interpreter, "POST", "https://www.dropbox.com/ajax_login", "login_email=other%40example.com&login_password=x"));
            // Filtered to the calls that mention Email, so other notices cannot shift this
            // expected order.
            Assert.Equal(new[] { "HasCurrentUserEmail other@example.com", "AddEmailAlias other@example.com", "HandleFailedEmailAlias refused other@example.com" }, _calls.Names.Where(name => name.Contains("Email")));
            // A failed alias leaves EmailAlias unset.
            Assert.Null(interpreter.EmailAlias);

            _webView.Load("http://bravaza.com/relogin");
            Assert.Equal(SharePage, _webView.Address);
        }

        [Fact]
        public void PageActionsBravazaDoesNotSupport_AreStoppedWithTheirMessage()
        {
            var interpreter = Open(true);

            // The account plan page is stopped with an Asterisk message. The static script below
            // passes and records nothing.
            Assert.True(Send(interpreter, "GET", "https://www.dropbox.com/account/plan", null));
            Assert.False(Send(interpreter, "GET", "https://www.dropbox.com/static/page.js", null));
            Assert.True(Send(interpreter, "POST", ShareAjax + "change_sf_perm", "perm=editor"));
            Assert.True(Send(interpreter, "POST", ShareAjax + "change_sf_owner", "owner=7"));
            Assert.True(Send(interpreter, "POST", "https://www.dropbox.com/register", "name=x"));
            // Stopped without any notice: six requests give four entries, because the script and
            // this delete add none.
            Assert.True(Send(interpreter, "POST", "https://www.dropbox.com/cmd/delete", "files=x"));
            Assert.Equal(
                new[] { "NotifyMessage Asterisk " + Resources.BrowserNavigateStopped, "NotifySettingMemberInviteNotSupported", "NotifyChangeOwnerNotSupported", "NotifyRegisterNotAllowed" },
                _calls.Names);
            // None of the stopped requests moved the view off the share page.
            Assert.Equal(SharePage, _webView.Address);
        }

        /// <summary>
        /// One object serves as both the request and its response, because Request returns itself.
        /// The interpreter therefore sees the same URL, method and body either way.
        /// </summary>
        internal class PageRequest : IRequest, IRequestResponse
        {
            public string Url { get; set; }

            public string Method { get; set; }

            public string Body { get; set; }

            public IRequest Request
            {
                get { return this; }
            }
        }

        /// <summary>
        /// The share handler and the share UI in one, noting each call with its arguments.
        /// </summary>
        private class Recorder : IShareHandler, IShareUi
        {
            /// <summary>
            /// Every read and write of the list takes this lock, since calls may be noted while a
            /// test reads the list.
            /// </summary>
            private readonly List<string> _names = new List<string>();

            /// <summary>
            /// The exception AddEmailAlias throws after noting its call.
            /// </summary>
            public Exception AliasFailure { get; set; }

            public string[] Names
            {
                // Returns a copy, so callers can enumerate it while new calls keep arriving.
                get { lock (_names) return _names.ToArray(); }
            }

            public void Clear()
            {
                lock (_names) _names.Clear();
            }

            public void WaitFor(string name)
            {
                // Polls for up to 5000 ms. On timeout the failure message is the awaited name.
                Assert.True(SpinWait.SpinUntil(() => Names.Contains(name), 5000), name);
            }

            private void Note(string name)
            {
                lock (_names) _names.Add(name);
            }

            public IntPtr? ShareWindowHandle => null;
            /// <summary>
            /// Matches the "EncryptedName" segment in SharePage and in the share_options URL.
            /// </summary>
            public string PrepareShare() => "EncryptedName";
            public void UpdateSharingList(Collection<MailAddress> addresses) => Note("UpdateSharingList " + string.Join(",", addresses.Select(a => a.Address)));
            public void NotifyRemoveUser(bool letUserKeepFiles) => Note("NotifyRemoveUser " + letUserKeepFiles);
            public void LeaveShare(bool keepFiles) => Note("LeaveShare " + keepFiles);
            public void Unshare(bool letUsersKeepFiles) => Note("Unshare " + letUsersKeepFiles);
            /// <summary>
            /// Answers false, so the interpreter goes on to try adding the address as an alias.
            /// </summary>
            public bool HasCurrentUserEmail(MailAddress mailAddress) { Note("HasCurrentUserEmail " + mailAddress.Address); return false; }
            public void AddEmailAlias(MailAddress emailAddress) { Note("AddEmailAlias " + emailAddress.Address); throw AliasFailure; }
            /// <summary>
            /// Throws, so a test that reached it would fail.
            /// </summary>
            public string InvokeShareWindow(DirectoryInfo directoryInfo, IntPtr hwndParent) => throw new NotSupportedException();

            public void SetShareHeader() => Note("SetShareHeader");
            public void NotifyLoginRedirect() => Note("NotifyLoginRedirect");
            public void NotifyInvalidEmail(MailAddress loginAddress) => Note("NotifyInvalidEmail");
            public void NotifyMemberInviteRestrictions() => Note("NotifyMemberInviteRestrictions");
            public void NotifySettingMemberInviteNotSupported() => Note("NotifySettingMemberInviteNotSupported");
            public void NotifyChangeOwnerNotSupported() => Note("NotifyChangeOwnerNotSupported");
            public void NotifyShareInstructions(string encryptedDirectoryName) => Note("NotifyShareInstructions");
            public void NotifyMessage(MessageBoxIcon icon, string message) => Note("NotifyMessage " + icon + " " + message);
            public void NotifyNewShare() => Note("NotifyNewShare");
            public void NotifySyncIssues(string directoryName) => Note("NotifySyncIssues");
            public void HandleFailedEmailAlias(Exception invalidEmailException, MailAddress mailAddress) => Note("HandleFailedEmailAlias " + invalidEmailException.Message + " " + mailAddress.Address);
            public void NotifyEmailAliasRegistered(MailAddress mailAddress) => Note("NotifyEmailAliasRegistered");
            public void ShowEmailAliasOptions() => Note("ShowEmailAliasOptions");
            public void CloseDialog() => Note("CloseDialog");
            public void NotifyRegisterNotAllowed() => Note("NotifyRegisterNotAllowed");
            public void NotifyShareChanged() => Note("NotifyShareChanged");
            public void NotifyOwnerCannotLeaveShare() => Note("NotifyOwnerCannotLeaveShare");
        }
    }
}

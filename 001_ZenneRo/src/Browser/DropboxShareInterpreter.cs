/*
 * Sits between an embedded CefSharp WebView and the Dropbox web pages used to share one directory.
 * It makes itself the browser's request and load handler, loads the directory's share page, and
 * blocks, rewrites or tracks each request. POSTs to sharing endpoints are recorded in a dictionary
 * keyed by URL. When a response arrives, OnResourceResponse looks up that entry and, on a 2xx
 * status, completes the action through the share handler and share UI. A login with an email the
 * user does not yet have registers that email as an alias, and a timer polls until the alias is
 * known. Initialize must run before requests are checked, because the directory predicates build
 * their paths from the directory it sets.
 */
namespace ZenneRo.Browser
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Forms;

    using CefSharp;
    using CefSharp.WinForms;

    using Bravaza.Model.Sharing;
    using Bravaza.Services;

    using Resources = ZenneRo.Properties.Resources;

    /// <summary>
    /// Implements the request, load and life-span handler interfaces, but the constructor installs
    /// this instance only as the request handler and the load handler.
    /// </summary>
    public class DropboxShareInterpreter : IRequestHandler, ILoadHandler, ILifeSpanHandler
    {
        /// <summary>
        /// Prefix for the home and share_ajax URLs below. The endpoint predicates compare whole URL
        /// strings against these, so the scheme and host must match too; letter case is ignored.
        /// </summary>
        private const string BaseUrl = "https://www.dropbox.com/";
        /// <summary>
        /// Compared with EndsWith against the host, so subdomains such as www count as well.
        /// </summary>
        private static readonly string DropboxDotCom = "dropbox.com";
        /// <summary>
        /// Path prefixes compared against Uri.PathAndQuery, mostly with StartsWith. For example,
        /// "/browse" is also the start of "/browse/Folder".
        /// </summary>
        private static readonly string BrowsePath = "/browse";
        private static readonly string RegisterPath = "/register";
        private static readonly string ShareOptionsPath = "/share_options";
        private static readonly string LoginPath = "/login";
        private static readonly string AlternativeLoginPath = "/ajax_captcha_login";
        private static readonly string AjaxLoginPath = "/ajax_login";
        private static readonly string CmdPath = "/cmd";

        /// <summary>
        /// Joined with the escaped directory and ?share=1 or ?shareoptions=1 in Initialize to form
        /// the share page URL.
        /// </summary>
        private static readonly string HomeStart = BaseUrl + "home/";
        /// <summary>
        /// A URL that starts with this, once its query is removed, counts as a share directory
        /// action. The endpoint constants below are matched as prefixes of the full URL string.
        /// </summary>
        private static readonly string ShareAjax = BaseUrl + "share_ajax/";
        private static readonly string Unshare = ShareAjax + "unshare";
        private static readonly string InviteMore = ShareAjax + "invite_more";
        private static readonly string CancelInvite = ShareAjax + "cancel_invite";
        private static readonly string KickUser = ShareAjax + "kick_user";
        private static readonly string LeaveShare = ShareAjax + "leave";
        private static readonly string ExistingShare = ShareAjax + "existing";
        private static readonly string MemberInvite = ShareAjax + "change_sf_perm";
        private static readonly string ChangeOwner = ShareAjax + "change_sf_owner";
        /// <summary>
        /// Form field whose value AddBravazaInfoToComment extends.
        /// </summary>
        private static readonly string CommentParam = "custom_message=";
        /// <summary>
        /// CheckAndModifyMemberInvite replaces the first text with the second in an invite body.
        /// </summary>
        private static readonly string AllowMemberInvite = "allow_other_members_to_share=all";
        private static readonly string DontAllowMemberInvite = "allow_other_members_to_share=me";

        /// <summary>
        /// A navigation to exactly this URL (letter case ignored) is cancelled, and Reload runs
        /// instead.
        /// </summary>
        private const string ReloginUrl = "http://bravaza.com/relogin";
        /// <summary>
        /// Interval of the alias polling timer, and also the delay given to DelayedTask in
        /// OnLoadError.
        /// </summary>
        private const int DelayMilliseconds = 2000;
        /// <summary>
        /// Milliseconds the share-instructions task sleeps before it checks its flags again.
        /// </summary>
        private const int WaitForSyncRequest = 150;

        /// <summary>
        /// POST URLs that are waiting for a response, each mapped to the data needed once it
        /// succeeds. OnResourceResponse acts on a URL only if it has an entry here. Every write
        /// happens under a lock on this dictionary, and the same lock guards hasShownSharingInfo in
        /// NotifyUserAboutSharing.
        /// </summary>
        private readonly Dictionary<Uri, PostRequestState> requestStates;
        /// <summary>
        /// GET requests to a dropbox.com host whose path starts with one of these are refused by
        /// IsResourceAllowed.
        /// </summary>
        private readonly List<string> restrictedGetResources;
        private readonly MailAddress sharer;
        /// <summary>
        /// Chooses ?share=1 or ?shareoptions=1 in the share URL.
        /// </summary>
        private readonly bool isNewShare;
        /// <summary>
        /// When true, a POST that leaves the share is cancelled instead of sent.
        /// </summary>
        private readonly bool isShareOwner;
        /// <summary>
        /// Fires every DelayMilliseconds once started, which HandleLoginRequest does after it adds
        /// an alias. TimerElapsedHandler stops it when it gets an answer; StopAliasPolling also
        /// stops it.
        /// </summary>
        private readonly System.Timers.Timer aliasTimer = new System.Timers.Timer(DelayMilliseconds);

        private IShareHandler shareHandler;
        private IShareUi shareUi;

        private WebView browser;
        /// <summary>
        /// Set by Initialize from PrepareShare and null until then. The path predicates escape it
        /// and compare it with request paths.
        /// </summary>
        private string directory;
        /// <summary>
        /// The page loaded after a blocked request, by Reload, and once the browser reports it is
        /// initialized.
        /// </summary>
        private Uri shareUri;
        private string statusText;
        /// <summary>
        /// Set once the share instructions have been shown. Nothing in this class resets it, not
        /// even Reload, so the instructions appear at most once per instance.
        /// </summary>
        private bool hasShownSharingInfo;
        /// <summary>
        /// Set when a POST to the bare /browse path arrives while the browser is loading. It is
        /// only logged when the load completes, and Reload clears it.
        /// </summary>
        private bool showNotSynced;
        /// <summary>
        /// Set after a successful POST to the sharing directory's browse path. A POST to the bare
        /// /browse path or Reload clears it, and NotifyUserAboutSharing shows the instructions only
        /// while it is true.
        /// </summary>
        private bool showShareInstructions;
        /// <summary>
        /// The alias being polled for, or null when no poll is pending.
        /// </summary>
        private MailAddress emailAlias;

        private BrowserLoadingChangedEventHandler browserLoadingChanged;
        /// <summary>
        /// Both accessors swap the delegate with Interlocked.CompareExchange inside a loop. If
        /// another thread changed the field between the read and the swap, the loop rebuilds the
        /// delegate from the new value, so concurrent subscriptions are not lost.
        /// </summary>
        public event BrowserLoadingChangedEventHandler BrowserLoadingChanged
        {
            add
            {
                var current = this.browserLoadingChanged;
                BrowserLoadingChangedEventHandler original;
                do
                {
                    original = current;
                    var combined = (BrowserLoadingChangedEventHandler)global::System.Delegate.Combine(original, value);
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.browserLoadingChanged, combined, original);
                }
                while (!ReferenceEquals(current, original));
            }
            remove
            {
                var current = this.browserLoadingChanged;
                BrowserLoadingChangedEventHandler original;
                do
                {
                    original = current;
                    var remaining = (BrowserLoadingChangedEventHandler)global::System.Delegate.Remove(original, value);
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.browserLoadingChanged, remaining, original);
                }
                while (!ReferenceEquals(current, original));
            }
        }


        /// <summary>
        /// Subscribing here means the property handler can run before Initialize; it loads shareUri
        /// only when shareUri is not null.
        /// </summary>
        public DropboxShareInterpreter(WebView browser, MailAddress sharer, bool isNewShare, bool isShareOwner, IShareHandler shareHandler, IShareUi shareUi)
        {
            this.browser = browser;
            this.sharer = sharer;
            this.browser.PropertyChanged += OnWebPropertyChanged;
            this.browser.RequestHandler = this;
            this.browser.LoadHandler = this;
            this.shareHandler = shareHandler;
            this.shareUi = shareUi;
            this.isNewShare = isNewShare;
            this.isShareOwner = isShareOwner;

            // A new System.Timers.Timer starts disabled, so this only attaches the poll handler.
            this.aliasTimer.Elapsed += this.TimerElapsedHandler;

            this.requestStates = new Dictionary<Uri, PostRequestState>(31);
            // Compared with StartsWith against PathAndQuery, so "/share" also blocks GETs to
            // "/share_options" or "/shared".
            this.restrictedGetResources = new List<string>()
            {
                "/account",
                "/install2",
                "/plans",
                "/getspace",
                "/photos",
                "/share",
                "/links",
                "/events",
                "/gs"
            };
        }

        internal Uri ShareUri
        {
            get
            {
                return this.shareUri;
            }
        }

        internal string StatusText
        {
            get
            {
                return this.statusText;
            }
        }

        internal MailAddress EmailAlias
        {
            get
            {
                return this.emailAlias;
            }
        }

        /// <summary>
        /// Set after any successful share_ajax response and cleared by Reload.
        /// </summary>
        internal bool HasShareChanged { get; private set; }

        /// <summary>
        /// Created on the first use of Log.
        /// </summary>
        private static log4net.ILog logger;
        private static log4net.ILog Log
        {
            get
            {
                if (logger == null)
                    logger = log4net.LogManager.GetLogger(typeof(DropboxShareInterpreter));
                return logger;
            }
        }

        /// <summary>
        /// Initialize interpreter, prepare directory and load the share page.
        /// </summary>
        /// <returns>true or false depending on whether the directory is successfully prepared</returns>
        public bool Initialize()
        {
            Log.Debug("Initializing DropboxShareInterpreter");
            // PrepareShare supplies the directory path. A null or empty result leaves shareUri
            // unset and makes Initialize return false.
            this.directory = this.shareHandler.PrepareShare();
            if (string.IsNullOrEmpty(this.directory))
            {
                Log.Warn("PrepareShare returned invalid directory. Initialization will stop.");
                return false;
            }

            this.shareUri = this.isNewShare ? new Uri(HomeStart + Uri.EscapeUriString(this.directory) + "?share=1") : new Uri(HomeStart + Uri.EscapeUriString(this.directory) + "?shareoptions=1");

            // If the browser is not ready yet, OnWebPropertyChanged loads shareUri once
            // IsBrowserInitialized turns true.
            if (this.browser.IsBrowserInitialized)
            {
                this.browser.Load(this.shareUri.ToString());
            }

            return true;
        }

        /// <summary>
        /// Dispose interpreter.
        /// </summary>
        public void Dispose()
        {
            // Removes only the timer and PropertyChanged subscriptions. The browser's
            // RequestHandler and LoadHandler properties are not changed here.
            this.emailAlias = null;
            this.statusText = string.Empty;
            if (this.requestStates != null)
            {
                lock (this.requestStates)
                {
                    this.requestStates.Clear();
                }
            }
            this.StopAliasPolling();

            if (this.aliasTimer != null)
            {
                this.aliasTimer.Elapsed -= this.TimerElapsedHandler;
            }
            if (this.browser != null)
            {
                this.browser.PropertyChanged -= this.OnWebPropertyChanged;
            }
            this.shareUi = null;
            this.shareHandler = null;
        }

        /// <summary>
        /// Reload browser.
        /// </summary>
        public void Reload()
        {
            // Resets the per-page flags but keeps hasShownSharingInfo, so instructions already
            // shown do not appear again after the reload.
            this.showNotSynced = false;
            this.showShareInstructions = false;
            this.HasShareChanged = false;
            lock (this.requestStates)
            {
                this.requestStates.Clear();
            }
            // The alias is dropped, so polling for it ends too.
            this.StopAliasPolling();
            this.emailAlias = null;
            this.statusText = string.Empty;

            if (this.browser != null)
            {
                // Requires that Initialize has already set shareUri.
                this.browser.Load(this.shareUri.ToString());
            }
        }

        /// <summary>
        /// Returning true cancels the navigation. The relogin URL is replaced by reloading the
        /// share page; login URLs are allowed through but reported to the UI.
        /// </summary>
        public bool OnBeforeBrowse(IWebBrowser webBrowser, IRequest request, NavigationType naigationvType, bool isRedirect)
        {
            Log.DebugFormat("> OnBeforeBrowse to URL: {0} and is redirect: {1}", request.Url, isRedirect);

            if (request.Url.Equals(ReloginUrl, StringComparison.OrdinalIgnoreCase))
            {
                this.Reload();
                return true;
            }

            // IsLoginRequest looks only at the path, so a login path on any host is reported.
            if (IsLoginRequest(new Uri(request.Url)))
            {
                Log.Info("> Notify about login redirect");
                this.shareUi.NotifyLoginRedirect();
            }

            return false;
        }

        /// <summary>
        /// Returning true cancels the resource. POSTs are screened in order: register requests,
        /// disallowed POSTs, login handling, and then tracking and body rewriting for share
        /// actions. GETs are only checked against restrictedGetResources.
        /// </summary>
        public bool OnBeforeResourceLoad(IWebBrowser webBrowser, IRequestResponse requestResponse)
        {
            Log.DebugFormat("Load resource with method {0} for url {1}", requestResponse.Request.Method, requestResponse.Request.Url);
            var request = requestResponse.Request;

            if (request.Method == "POST")
            {
                // Loading is reported for every POST before any screening takes place.
                this.FireBrowserLoadingChangedEvent(true);

                var postUrl = new Uri(request.Url);
                // Checked before IsResourcePostAllowed, which would also refuse it on a
                // dropbox.com host, so that the UI shows the specific register notice.
                if (IsRegisterRequest(postUrl))
                {
                    Log.Warn("Stopped register request");
                    this.shareUi.NotifyRegisterNotAllowed();
                    webBrowser.Load(this.shareUri.ToString());
                    return true;
                }
                else if (!IsResourcePostAllowed(postUrl))
                {
                    Log.WarnFormat("Stopped POST to {0}", postUrl);
                    webBrowser.Load(this.shareUri.ToString());
                    this.FireBrowserLoadingChangedEvent(false);
                    return true;
                }

                // Login POSTs go straight to HandleLoginRequest, whose result decides whether they
                // are cancelled; they skip the share tracking below.
                if (IsLoginRequest(postUrl))
                {
                    return this.HandleLoginRequest(requestResponse, request);
                }
                else if (IsBrowseHome(postUrl))
                {
                    Log.Debug("Stop the showing of share instructions");
                    this.showShareInstructions = false;
                    if (webBrowser != null && webBrowser.IsLoading)
                    {
                        this.showNotSynced = true;
                    }
                    else
                    {
                        this.shareUi.NotifySyncIssues(this.directory);
                    }
                }

                // Tracked with no data so the response handler can react, for example by setting
                // the share header. A url that is still pending keeps its one entry.
                if (IsShareOptions(postUrl) || IsBrowsedToSharingDirectoryResource(postUrl))
                {
                    lock (this.requestStates)
                    {
                        this.requestStates[postUrl] = new PostRequestState(null);
                    }
                }

                // Actions under share_ajax are handled by kind. Invites are recorded with their
                // parsed addresses and have their bodies rewritten. Removals are recorded with
                // their keep_files choice. Member-invite and owner changes are cancelled with a
                // reload.
                if (IsShareDirectoryAction(postUrl))
                {
                    // Both rewrites change request.Body before it is sent. If the emails field
                    // does not occur exactly once, no entry is stored and the response is not
                    // acted on.
                    if (IsInviteMoreRequest(postUrl) || IsExistingRequest(postUrl))
                    {
                        // If adding a new user stored email has to be fetched
                        this.ParseAndStoreEmailAddresses(request.Body, postUrl);
                        this.CheckAndModifyMemberInvite(request);
                        this.AddBravazaInfoToComment(request);
                    }
                    else if (IsLeaveShare(postUrl) && this.isShareOwner)
                    {
                        Log.Warn("Owner cannot leave share. Stopping request");
                        this.shareUi.NotifyOwnerCannotLeaveShare();
                        this.Reload();
                        return true;
                    }
                    else if (IsUnshareRequest(postUrl) || IsKickUser(postUrl) || IsLeaveShare(postUrl))
                    {
                        // Files are kept only when keep_files is present and equals "true" in any
                        // letter case. For example, keep_files=TRUE gives true, while keep_files=1
                        // gives false.
                        var canKeepFiles = CanKeepFiles(request.Body);
                        lock (this.requestStates)
                        {
                            // Unlike the invite case, an entry already pending for this URL is
                            // kept, together with its keep_files value.
                            if (!this.requestStates.ContainsKey(postUrl))
                            {
                                this.requestStates.Add(postUrl, new PostRequestState(canKeepFiles));
                            }
                        }
                    }
                    else if (IsCancelInvite(postUrl))
                    {
                        lock (this.requestStates)
                        {
                            if (!this.requestStates.ContainsKey(postUrl))
                            {
                                this.requestStates.Add(postUrl, new PostRequestState(null));
                            }
                        }
                    }
                    else if (IsMemberInvite(postUrl))
                    {
                        // Changing who may invite and changing the owner are refused outright; the
                        // reload restores the page.
                        this.shareUi.NotifySettingMemberInviteNotSupported();
                        this.Reload();
                        return true;
                    }
                    else if (IsChangeOwner(postUrl))
                    {
                        this.shareUi.NotifyChangeOwnerNotSupported();
                        this.Reload();
                        return true;
                    }
                }

                Log.DebugFormat("POST request on this URL {0} with following body {1}", postUrl, request.Body);
            }
            else if (request.Method == "GET" && !IsResourceAllowed(new Uri(request.Url)))
            {
                Log.WarnFormat("Stopped {0} from being requested", request.Url);
                this.shareUi.NotifyMessage(MessageBoxIcon.Asterisk, Resources.BrowserNavigateStopped);
                return true;
            }

            // Reports loading as finished whenever the browser itself is not loading, including
            // right after the true raised above for a POST.
            if (!webBrowser.IsLoading)
            {
                this.FireBrowserLoadingChangedEvent(false);
            }

            return false; // Follow "normal" OnBeforeResourceLoad execution and load the resource
        }

        /// <summary>
        /// Acts only on URLs that OnBeforeResourceLoad tracked. The entry is removed whatever the
        /// status. On a 2xx status, the action the URL stands for is completed through the share
        /// handler and UI, depending on which endpoint the URL matches.
        /// </summary>
        public void OnResourceResponse(IWebBrowser webBrowser, string url, int status, string responseStatusText, string mimeType, WebHeaderCollection headers)
        {
            var requestUri = new Uri(url);
            Log.DebugFormat("Response status: {0} url: {1}", status, url);

            // The lookup compares Uri values, so the response URL must equal the request URL that
            // was tracked.
            if (!string.IsNullOrEmpty(url) && this.requestStates.ContainsKey(new Uri(url)))
            {
                // Only 2xx counts as success. A 302 or a 403, for example, takes the else branch
                // and just drops the entry.
                if (status >= 200 && status < 300)
                {
                    bool isRemoved;

                    // A POST request was successful. Do what is needed
                    PostRequestState postRequest;
                    lock (this.requestStates)
                    {
                        this.requestStates.TryGetValue(requestUri, out postRequest);
                    }

                    // This is null only when the entry disappeared after the ContainsKey check,
                    // for example because Reload cleared the dictionary.
                    if (postRequest == null)
                    {
                        Log.WarnFormat("Failed to get the post state for request url: {0}", url);
                        return;
                    }

                    lock (this.requestStates)
                    {
                        isRemoved = this.requestStates.Remove(requestUri);
                    }

                    Log.DebugFormat("Tried to remove request state - result: {0}", isRemoved);

                    // A successful POST to the sharing directory's browse path enables the
                    // instructions. NotifyUserAboutSharing still waits until loading has ended and
                    // no tracked request remains; this entry has already been removed above.
                    if (this.IsBrowsedToSharingDirectoryResource(requestUri))
                    {
                        Log.Debug("Should show share instructions");
                        this.showShareInstructions = true;
                        this.NotifyUserAboutSharing();
                    }

                    if (this.IsShareDirectoryAction(requestUri))
                    {
                        this.HasShareChanged = true;
                    }

                    // These methods that are called here must be executed asynchronously to avoid possible browser window freezing issues
                    if (this.IsShareOptions(requestUri))
                    {
                        this.shareUi.SetShareHeader();
                    }

                    if (this.IsInviteMoreRequest(requestUri))
                    {
                        // RequestData is the collection stored by ParseAndStoreEmailAddresses; the
                        // as-cast gives null if the entry holds no address collection. The lambda
                        // runs on a pool thread.
                        Task.Factory.StartNew(() => this.shareHandler.UpdateSharingList(postRequest.RequestData as Collection<MailAddress>));
                        this.shareUi.NotifyShareChanged();
                    }
                    else if (this.IsExistingRequest(requestUri))
                    {
                        Task.Factory.StartNew(() => this.shareHandler.UpdateSharingList(postRequest.RequestData as Collection<MailAddress>));
                        this.shareUi.NotifyShareChanged();
                        // The existing-share endpoint additionally reports a new share.
                        this.shareUi.NotifyNewShare();
                    }
                    else if (this.IsUnshareRequest(requestUri))
                    {
                        // RequestData holds the keep_files result. Anything other than a boxed
                        // true, including null, is passed as false.
                        Task.Factory.StartNew(() => this.shareHandler.Unshare(postRequest.RequestData is bool && (bool)postRequest.RequestData));
                        this.shareUi.CloseDialog();
                    }
                    else if (this.IsKickUser(requestUri))
                    {
                        this.shareUi.NotifyShareChanged();
                        // Unlike unshare and leave, this call runs on the calling thread, not in a
                        // task.
                        this.shareHandler.NotifyRemoveUser(postRequest.RequestData is bool && (bool)postRequest.RequestData);
                    }
                    else if (this.IsCancelInvite(requestUri))
                    {
                        this.shareUi.NotifyShareChanged();
                        // A cancelled invite carries no keep_files value, so false is passed.
                        this.shareHandler.NotifyRemoveUser(false);
                    }
                    else if (this.IsLeaveShare(requestUri))
                    {
                        Task.Factory.StartNew(() => this.shareHandler.LeaveShare(postRequest.RequestData is bool && (bool)postRequest.RequestData));
                        this.shareUi.CloseDialog();
                    }
                }
                else
                {
                    Log.WarnFormat(
                        "The HTTP request failed with code {0} and message {1} for this url {2}",
                        status,
                        responseStatusText,
                        url);
                    bool removed;
                    lock (this.requestStates)
                    {
                        removed = this.requestStates.Remove(requestUri);
                    }

                    Log.DebugFormat("Removed request state with request url {0} with result {1}", requestUri, removed);
                }

                // Loading is reported finished only once the browser is idle and no tracked POST
                // is pending.
                if (webBrowser != null && !webBrowser.IsLoading && this.requestStates.Count <= 0)
                {
                    this.FireBrowserLoadingChangedEvent(false);
                }
            }
        }

        /// <summary>
        /// When a page under the sharing directory's home URL finishes loading, this tries again to
        /// show the share instructions. Every completed load, allowed or not, ends the loading
        /// state.
        /// </summary>
        public void WebViewOnLoadCompleted(object sender, LoadCompletedEventArgs completedEvent)
        {
            Log.DebugFormat("> OnLoadCompleted: {0}", completedEvent.Url);

            // Handle failed load
            if (completedEvent.Url.Contains("cefError"))
            {
                Log.Warn("Failed to load web page. Should we reload? ");
            }

            var uri = new Uri(completedEvent.Url);
            // Uses the GET rules; a page they would refuse is only logged here.
            if (this.IsResourceAllowed(uri))
            {
                if (this.IsHomeSharingDirectory(uri))
                {
                    this.NotifyUserAboutSharing();
                    if (this.showNotSynced)
                    {
                        Log.Warn("Folder possibly not synced");
                    }
                }
            }
            else
            {
                Log.WarnFormat("The URL {0} got blocked!", uri);
            }

            this.FireBrowserLoadingChangedEvent(false);
        }

        /// <summary>
        /// Log errors as needed and return false to "continue" loading errors
        /// </summary>
        /// <returns>false</returns>
        public bool OnLoadError(IWebBrowser browserInstance, string url, int errorCode, ref string errorText)
        {
            Log.ErrorFormat("Failed to load {0} with errorcode {1} and message {2}", url, errorCode, errorText);
            // An error also ends the loading state, so listeners are not left in the loading
            // state.
            this.FireBrowserLoadingChangedEvent(false);

            DelayedTask.RunDelayed(DelayMilliseconds, () => true);

            return false;
        }

        public bool GetDownloadHandler(IWebBrowser webBrowser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler)
        {
            Log.Debug("GetDownloadHandler");
            return true;
        }

        public bool GetAuthCredentials(IWebBrowser authBrowser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password)
        {
            return false;
        }

        /// <summary>
        /// Stops the timer only if it is running. emailAlias is left unchanged, so callers that
        /// drop the alias must clear it themselves, as Reload does.
        /// </summary>
        public void StopAliasPolling()
        {
            if (this.aliasTimer != null && this.aliasTimer.Enabled)
            {
                this.aliasTimer.Stop();
            }
        }

        /// <summary>
        /// Every popup is refused, and the user gets a notice instead.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser webBrowser, string url, ref int x, ref int y, ref int width, ref int height)
        {
            Log.Debug("OnBeforePopup");

            this.shareUi.NotifyMessage(MessageBoxIcon.Asterisk, Resources.BrowserNavigateBlockInfo);

            return true;
        }

        public void OnBeforeClose(IWebBrowser webBrowser)
        {
            Console.WriteLine("-> OnBeforeClose");
        }

        public bool OnJsAlert(IWebBrowser webBrowser, string url, string message)
        {
            Console.WriteLine("-> OnJSAlert");

            return true;
        }

        /// <summary>
        /// Parse the given POST request body and find out whether the request
        /// should keep files with the unshare or kick user request.
        /// </summary>
        /// <param name="body">Request body</param>
        /// <returns>True if the request asks to keep the files</returns>
        private static bool CanKeepFiles(string body)
        {
            bool canKeepFiles = false;

            // onlyOne stops at the first keep_files field, so Count is 0 or 1, and the check below
            // only rules out a missing field.
            var values = ParsePostData(body, "keep_files", true);

            if (values != null && values.Count == 1)
            {
                if (values[0].Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    canKeepFiles = true;
                }
            }

            return canKeepFiles;
        }

        private static MailAddress ParseLoginPost(string body)
        {
            var values = ParsePostData(body, "login_email", true);
            MailAddress address = null;
            if (values != null && values.Count == 1)
            {
                try
                {
                    address = new MailAddress(Uri.UnescapeDataString(values[0]));
                    return address;
                }
                catch (FormatException e)
                {
                    Log.WarnFormat("Failed to create email address from {0} value", values[0], e);
                }
            }

            return address;
        }

        /// <summary>
        /// Parse the key value from different POST data params.
        /// </summary>
        /// <param name="body">Data that is sent with POST request</param>
        /// <param name="key">key that the parser is looking for and returns it's value(s)</param>
        /// <param name="onlyOne">True if only one occurancr is required</param>
        /// <returns>Returns collection of POST data filds that matches the given <paramref name="key"/>.
        ///  Returns empty collection otherwise.</returns>
        private static Collection<string> ParsePostData(string body, string key, bool onlyOne = false)
        {
            // Keys are compared ignoring letter case, and values are returned still URL-encoded,
            // so callers unescape them. For example, "a=1&b=2&a=3" with key "a" gives ["1", "3"],
            // or ["1"] when onlyOne is true.
            var bodies = body.Split('&');
            var values = new Collection<string>();
            foreach (var part in bodies)
            {
                var bodyPart = part.Split('=');
                if (bodyPart[0].Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    values.Add(bodyPart[1]);

                    if (onlyOne)
                    {
                        return values;
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Shows the share instructions at most once, and only when they are enabled, the browser
        /// is idle and no tracked POST is pending. The header is set at once. The instructions
        /// follow on a worker thread after a short wait, so a POST to the bare /browse path
        /// arriving in that gap can clear showShareInstructions first. Exceptions from the worker
        /// are only logged.
        /// </summary>
        private void NotifyUserAboutSharing()
        {
            if (this.showShareInstructions && !this.hasShownSharingInfo && this.browser != null && !this.browser.IsLoading && this.requestStates.Count == 0)
            {
                this.shareUi.SetShareHeader();
                Task.Factory.StartNew(() =>
                {
                    // Need to sleep a bit so that any possible parallel thread has
                    // time to notify about not synced properly.
                    Thread.Sleep(WaitForSyncRequest);
                    // Two calls within the sleep both get here; the flag is taken under the lock,
                    // so only one of them shows the instructions.
                    bool show;
                    lock (this.requestStates)
                    {
                        show = this.showShareInstructions && !this.hasShownSharingInfo;
                        this.hasShownSharingInfo |= show;
                    }
                    if (show)
                    {
                        Log.Info("> Notify about adding recipients");
                        this.shareUi.NotifyShareInstructions(this.directory);
                    }
                    else
                    {
                        Log.Info("Did not show the share instructions because of sync issues");
                    }
                }).ContinueWith(
                    task => Log.Warn("Failure during user notification", task.Exception.Flatten()),
                    TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        private void ParseAndStoreEmailAddresses(string body, Uri postUrl)
        {
            var values = ParsePostData(body, "emails");
            if (values.Count != 1)
            {
                return;
            }

            var emails = Uri.UnescapeDataString(values[0]).Split(',');
            // An entry is stored even when no address parses, so a successful response is still
            // acted on, with an empty list.
            var mails = new Collection<MailAddress>();
            foreach (var emailAddress in emails)
            {
                try
                {
                    mails.Add(new MailAddress(emailAddress.Trim()));
                }
                catch (FormatException)
                {
                    Log.WarnFormat("Failed to create email address from {0} value.", emailAddress);
                }
                catch (ArgumentException ae)
                {
                    Log.Warn("Failed to create email address from value", ae);
                }
            }

            // A second invite to the same url while the first is pending replaces its addresses.
            lock (this.requestStates)
            {
                this.requestStates[postUrl] = new PostRequestState(mails);
            }
        }

        /// <summary>
        /// Contains and Replace here are ordinal and case-sensitive, so only the exact lowercase
        /// text is rewritten, every time it occurs.
        /// </summary>
        private void CheckAndModifyMemberInvite(IRequest request)
        {
            var body = request.Body;
            // Matches the parameter wherever it stands in the body, first or after '&'. It is
            // forced to "me" so that only the owner can invite.
            if (body.Contains(AllowMemberInvite))
            {
                this.shareUi.NotifyMemberInviteRestrictions();
                request.Body = body.Replace(AllowMemberInvite, DontAllowMemberInvite);
            }
        }

        /// <summary>
        /// Appends the escaped addition to the end of the custom_message value and creates that
        /// field when it is absent. For example, "emails=x&amp;custom_message=Hi&amp;y=1" gets the
        /// addition inserted just before "&amp;y=1", and "emails=x" becomes
        /// "emails=x&amp;custom_message=" followed by the addition.
        /// </summary>
        private void AddBravazaInfoToComment(IRequest request)
        {
            var body = request.Body;
            var commentParamIndex = body.IndexOf(CommentParam, StringComparison.OrdinalIgnoreCase);

            var commentAddition = Uri.EscapeUriString(Resources.BrowserBravazaCommentAddition);
            int insertIndex;
            if (commentParamIndex != -1)
            {
                var commentValueStartIndex = commentParamIndex + CommentParam.Length;
                insertIndex = body.IndexOf('&', commentValueStartIndex); // Insert before new parameter or to the end
                if (insertIndex == -1)
                {
                    insertIndex = body.Length;
                }
            }
            else
            {
                body += "&" + CommentParam;
                insertIndex = body.Length;
            }

            request.Body = body.Insert(insertIndex, commentAddition);
        }

        // Checks whether a POST login request logs in with an email other than the current user's.
        // Such an email is registered as an alias and polled with a timer until the server has it.
        private bool HandleLoginRequest(IRequestResponse requestResponse, IRequest request)
        {
            // Parse request login values from the request
            var loginAddress = ParseLoginPost(request.Body);

            // Alias handling runs only when a login email parsed, differs from the sharer's
            // address ignoring case, and is not yet one of the current user's addresses. Otherwise
            // the login proceeds untouched.
            if (this.sharer != null && loginAddress != null
                && !this.sharer.Address.Equals(loginAddress.Address, StringComparison.OrdinalIgnoreCase)
                && !this.shareHandler.HasCurrentUserEmail(loginAddress))
            {
                try
                {
                    this.shareHandler.AddEmailAlias(loginAddress);
                    // MessageBox.Show blocks this callback until the user closes the box, and the
                    // alias has already been added by then.
                    MessageBox.Show(
                        string.Format(Resources.BrowserEmailAliasMessageBoxDetail, loginAddress),
                        Resources.BrowserEmailAliasTitle,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    this.emailAlias = loginAddress;
                    this.shareUi.ShowEmailAliasOptions();
                    this.FireBrowserLoadingChangedEvent(false);
                    // The timer keeps polling until TimerElapsedHandler either finds the alias or
                    // sees the check fail.
                    this.aliasTimer.Start();
                    return false;
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Failed to register email alias {0}", loginAddress.Address);
                    this.shareUi.HandleFailedEmailAlias(e, loginAddress);
                    return true; // Do not continue login.
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on a thread-pool thread every DelayMilliseconds. result stays null while the alias
        /// is still unknown, so the timer keeps running. True means the alias was found, and false
        /// means the check threw. Either outcome notifies the UI, stops the timer and clears the
        /// alias.
        /// </summary>
        private void TimerElapsedHandler(object sender, EventArgs eventArgs)
        {
            bool? result = null;
            Exception failure = null;
            try
            {
                result = this.shareHandler.HasCurrentUserEmail(this.emailAlias) ? (bool?)true : null;
            }
            catch (Exception e)
            {
                Log.Warn("Failed to poll email addresses for the user", e);
                result = false;
                failure = e;
            }

            if (result != null)
            {
                if (result == true)
                {
                    Log.InfoFormat("{0} email alias got registered", this.emailAlias.Address);
                    this.shareUi.NotifyEmailAliasRegistered(this.emailAlias);
                }
                else
                {
                    Log.WarnFormat("Failed to poll for {0} email alias", this.emailAlias.Address);
                    this.shareUi.HandleFailedEmailAlias(failure, this.emailAlias);
                }

                this.aliasTimer.Stop();
                this.emailAlias = null;
            }
        }

        /// <summary>
        /// When the browser becomes initialized, this loads the share page if Initialize has
        /// already set it. Changes to IsLoading are passed on to BrowserLoadingChanged with the
        /// browser's current value.
        /// </summary>
        private void OnWebPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case "IsBrowserInitialized":
                    if (this.browser.IsBrowserInitialized)
                    {
                        Log.Debug("Browser is initialized!");
                        if (this.shareUri != null)
                        {
                            this.browser.Load(this.shareUri.ToString());
                        }

                        break;
                    }

                    Log.Debug("Browser not initialized");
                    break;

                case "IsLoading":
                    Log.DebugFormat("IsLoading property value: {0}", this.browser.IsLoading);
                    if (this.browserLoadingChanged != null)
                    {
                        this.browserLoadingChanged(this, new LoadingStatusChangedEventArgs(this.browser.IsLoading));
                    }

                    break;

                default:
                    Log.Debug("Different property changed: " + eventArgs.PropertyName);
                    break;
            }
        }

        // Check if the non POST request is allowed
        private bool IsResourceAllowed(Uri resourceUri, bool isGet = true)
        {
            if (resourceUri.Host.EndsWith(DropboxDotCom))
            {
                if (isGet && this.restrictedGetResources.Any(getResource => resourceUri.PathAndQuery.StartsWith(getResource)))
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsShareDirectoryAction(Uri resourceUri)
        {
            var uriQuery = resourceUri.Query;
            var uriNoParameters = resourceUri.ToString().Substring(0, resourceUri.ToString().Length - uriQuery.Length);
            return uriNoParameters.StartsWith(ShareAjax, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares the whole path and query, so any query string makes this false. For example,
        /// /share_options/My%20Folder matches the directory "My Folder".
        /// </summary>
        private bool IsShareOptions(Uri resourceUri)
        {
            return resourceUri.PathAndQuery.Equals(string.Format("{0}/{1}", ShareOptionsPath, Uri.EscapeUriString(this.directory)), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses AbsolutePath, so, unlike IsShareOptions, a query string does not affect the result.
        /// </summary>
        private bool IsBrowsedToSharingDirectoryResource(Uri resourceUri)
        {
            return resourceUri.AbsolutePath.Equals(string.Format("{0}/{1}", BrowsePath, Uri.EscapeUriString(this.directory)), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A prefix test on the whole URL, so ?share=1 still matches, and so does a sibling
        /// directory whose name begins the same way, such as "My Folder2" for "My Folder".
        /// </summary>
        private bool IsHomeSharingDirectory(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(string.Format("{0}{1}", HomeStart, Uri.EscapeUriString(this.directory)), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only for exactly /browse, with no query and no further path.
        /// </summary>
        private bool IsBrowseHome(Uri resourceUri)
        {
            return resourceUri.PathAndQuery.Equals(BrowsePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// On dropbox.com hosts, /browse POSTs pass only for the bare /browse or the sharing
        /// directory, and /cmd and /register POSTs are refused. Everything else passes, including
        /// other hosts. For example, /browse/Other is refused, while /share_ajax/invite_more
        /// passes.
        /// </summary>
        private bool IsResourcePostAllowed(Uri resourceUri)
        {
            if (resourceUri.Host.EndsWith(DropboxDotCom))
            {
                if (resourceUri.PathAndQuery.StartsWith(BrowsePath, StringComparison.OrdinalIgnoreCase))
                {
                    if (IsBrowseHome(resourceUri))
                    {
                        return true;
                    }

                    if (!this.IsBrowsedToSharingDirectoryResource(resourceUri))
                    {
                        return false;
                    }
                }
                else
                {
                    if (resourceUri.PathAndQuery.StartsWith(CmdPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    if (resourceUri.PathAndQuery.StartsWith(RegisterPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Prefix matches on the path only; the host is not checked.
        /// </summary>
        private bool IsLoginRequest(Uri resourceUri)
        {
            return resourceUri.PathAndQuery.StartsWith(LoginPath, StringComparison.OrdinalIgnoreCase) || resourceUri.PathAndQuery.StartsWith(AjaxLoginPath, StringComparison.OrdinalIgnoreCase) || resourceUri.PathAndQuery.StartsWith(AlternativeLoginPath, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsRegisterRequest(Uri resourceUri)
        {
            return resourceUri.PathAndQuery.StartsWith(RegisterPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These endpoint predicates compare the full URL string, scheme and host included,
        /// ignoring letter case, so the same path over http or on another host never matches.
        /// </summary>
        private bool IsUnshareRequest(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(Unshare, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsInviteMoreRequest(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(InviteMore, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsExistingRequest(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(ExistingShare, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsCancelInvite(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(CancelInvite, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsKickUser(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(KickUser, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsLeaveShare(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(LeaveShare, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsMemberInvite(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(MemberInvite, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsChangeOwner(Uri resourceUri)
        {
            return resourceUri.ToString().StartsWith(ChangeOwner, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsBlankResource(Uri resourceUri)
        {
            if (string.IsNullOrEmpty(resourceUri.PathAndQuery) || resourceUri.PathAndQuery.Equals("about:blank", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Raises BrowserLoadingChanged on the caller's thread, with isLoading passed as given
        /// rather than read from the browser.
        /// </summary>
        private void FireBrowserLoadingChangedEvent(bool isLoading)
        {
            if (this.browserLoadingChanged != null)
            {
                this.browserLoadingChanged(this, new LoadingStatusChangedEventArgs(isLoading));
            }
        }
    }
}

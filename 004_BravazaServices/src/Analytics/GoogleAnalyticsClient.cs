using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Bravaza.Common;
using log4net;
using Exception = System.Exception;
using Version = System.Version;

namespace Bravaza.Services.Analytics
{
    /// <summary>
    ///     A client that supports anonymous tracking of Software as a Service (SAAS) applications, and supports Universal Analytics.
    ///     <para>
    ///         See the <a href="https://developers.google.com/analytics/devguides/collection/protocol/v1/">Google Analytics
    ///             Measurement Protocol</a>.
    ///     </para>
    /// </summary>
    public class GoogleAnalyticsClient : IAnalyticsClient
    {
        #region Fields

        // URL to the analytics endpoint, from the "analyticscollecturi" application setting
        private static readonly Uri AnalyticsUri = new Uri(ConfigurationManager.AppSettings["analyticscollecturi"] ?? "https://ssl.google-analytics.com/collect");
        /// <summary>
        /// Sent as the "an" parameter of every notification; the constructor rejects null or empty
        /// values, so this is never empty.
        /// </summary>
        private readonly string appName;
        private readonly string clientIdentity;
        private readonly Version clientVersion;
        private readonly IConnectionMonitor connectionMonitor;

        /// <summary>
        /// Cache of common parameters keyed by notification type ("event", "exception", "appview",
        /// "timing"). Each call for a type returns a copy, to which callers add their own pairs.
        /// </summary>
        private readonly IDictionary<string, PairList<string, string>> commonEventTypeParam =
            new Dictionary<string, PairList<string, string>>();

        private readonly TrackingIdentity identity;
        private readonly System.Threading.Timer timer;
        /// <summary>
        /// Holds notifications until ProcessNotificationInParallel drains it; 150 is only the
        /// initial capacity, not a limit. Queue&lt;T&gt; is not thread-safe, so each use locks it.
        /// </summary>
        private readonly Queue<AnalyticsNotification> queuedNotifications = new Queue<AnalyticsNotification>(150);

        private ILog logger;

        private TaskScheduler scheduler;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="GoogleAnalyticsClient" /> class.
        /// </summary>
        /// <param name="identity">The tracking identity.</param>
        /// <param name="appName">Name of client app.</param>
        /// <param name="clientIdentity">Name of client.</param>
        /// <param name="clientVersion">Version of client app.</param>
        /// <param name="connectionMonitor">The connection monitor.</param>
        /// <param name="reportingInterval">The reporting interval in milliseconds.</param>
        public GoogleAnalyticsClient(TrackingIdentity identity, string appName, string clientIdentity,
                                     Version clientVersion, IConnectionMonitor connectionMonitor,
                                     TimeSpan reportingInterval)
        {
            // Only appName is checked. A null clientVersion fails later in GetCommonParams, and a
            // null clientIdentity is replaced by a random "cid" for this run.
            if (string.IsNullOrEmpty(appName)) throw new ArgumentException("appName");
            this.identity = identity;
            this.appName = appName;
            this.clientIdentity = clientIdentity ?? Guid.NewGuid().ToString();
            this.clientVersion = clientVersion;
            this.connectionMonitor = connectionMonitor;
            timer = new System.Threading.Timer(ProcessNotificationQueue, queuedNotifications,
                                               UseInitialDelay ? reportingInterval : TimeSpan.Zero, reportingInterval);
        }

        #endregion

        #region Properties

        internal Queue<AnalyticsNotification> QueuedNotifications
        {
            get { return queuedNotifications; }
        }

        /// <summary>
        ///     Gets the task scheduler. For testability.
        /// </summary>
        /// <value>The task scheduler.</value>
        protected virtual TaskScheduler TaskScheduler
        {
            // Falls back to the default scheduler on first use, so a subclass only needs to
            // override this to substitute its own.
            get { return scheduler ?? (scheduler = TaskScheduler.Default); }
        }

        /// <summary>
        ///     Gets a value indicating whether to use initial delay.
        ///     If false, then the timer will execute immediately.
        /// </summary>
        /// <value><c>true</c> if use initial delay; otherwise, <c>false</c>.</value>
        protected virtual bool UseInitialDelay
        {
            get { return true; }
        }

        /// <summary> Logger</summary>
        /// <value>Logger</value>
        private ILog Logger
        {
            get
            {
                // Created lazily from GetType(), so a subclass logs under its own type name.
                logger = logger ?? LogManager.GetLogger(GetType());
                return logger;
            }
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        ///     Send a new Event notification to the server and associate it with the provided category and action name.
        ///     https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters?hl=id
        /// </summary>
        /// <param name="category">Analytics category.</param>
        /// <param name="eventAction">Analytics action.</param>
        /// <param name="eventValue">Analytics value. If null, will ignore sending this value.</param>
        /// <param name="eventLabel">Analytics label.</param>
        public void NotifyEvent(IAnalyticsCategory category, string eventAction, int? eventValue = null,
                                string eventLabel = "")
        {
            // Mutates the caller's category object. The same instance passed to NotifyTiming later
            // has its key overwritten with "utc".
            category.Key = "ec"; // required for Event Tracking
            PairList<string, string> payload = GetCommonParams("event");
            payload.Add("ea", eventAction);
            if (!string.IsNullOrEmpty(eventLabel)) payload.Add("el", eventLabel);

            // Sometimes an event doesn't have any value. In that case, ignore this parameter.
            var longPayload = new PairList<string, long>();
            // A null value leaves "ev" out, which is different from sending 0.
            if (eventValue.HasValue)
            {
                longPayload.Add("ev", eventValue.Value);
            }
            AnalyticsNotification notification = new AnalyticsNotification("event", category, payload, longPayload);
            lock (queuedNotifications) queuedNotifications.Enqueue(notification);
        }

        /// <summary>
        ///     Sends notification about exception.
        /// </summary>
        /// <param name="exception">Exception to report.</param>
        /// <param name="isFatal">if set to <c>true</c> [is fatal].</param>
        public void NotifyException(Exception exception, bool isFatal = false)
        {
            // Caps the description at the first 150 characters, so a 400-character message is sent
            // as characters 0 to 149. A null or empty message becomes an empty "exd".
            string exDescription = string.IsNullOrEmpty(exception.Message)
                                       ? string.Empty
                                       : exception.Message.Length > 150
                                             ? exception.Message.Substring(0, 150)
                                             : exception.Message;
            PairList<string, string> payload = GetCommonParams("exception");
            payload.Add("exd", exDescription);
            // The fatal flag is sent as "1" or "0", formatted with the invariant culture so the
            // digits never depend on the user's locale.
            payload.Add("exf", isFatal ? 1.ToString(CultureInfo.InvariantCulture) : 0.ToString(CultureInfo.InvariantCulture));
            // Exceptions carry no category and no numeric values, so an empty long payload is
            // passed.
            var notification = new AnalyticsNotification("exception", null, payload, new PairList<string, long>());
            lock (queuedNotifications) queuedNotifications.Enqueue(notification);
        }

        /// <summary>
        ///     Sends a notification about app view.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        public void NotifyAppView(string viewName)
        {
            PairList<string, string> payload = GetCommonParams("appview");
            payload.Add("cd", viewName);
            var notification = new AnalyticsNotification("appview", null, payload, new PairList<string, long>());
            lock (queuedNotifications) queuedNotifications.Enqueue(notification);
        }

        public void NotifyTiming(IAnalyticsCategory category, string timingName, long? timeUsed = null,
                                 long? serverTime = null, string timingLabel = "")
        {
            // Overwrites the category key the same way NotifyEvent does, but with the timing key.
            category.Key = "utc"; // required for Timing Tracking
            PairList<string, string> payload = GetCommonParams("timing");
            payload.Add("utv", timingName);
            if (!string.IsNullOrEmpty(timingLabel)) payload.Add("utl", timingLabel);
            PairList<string, long> longPayload = new PairList<string, long>();
            // "utt" and "srt" are each sent only when supplied, so a timing may carry neither,
            // one, or both.
            if (timeUsed.HasValue)
            {
                longPayload.Add("utt",timeUsed.Value);
            }

            if (serverTime.HasValue)
            {
                longPayload.Add("srt", serverTime.Value);
            }
            AnalyticsNotification notification = new AnalyticsNotification("timing", category, payload, longPayload);
            lock (queuedNotifications) queuedNotifications.Enqueue(notification);
        }

        /// <summary>
        /// Sends the queued notifications now, as the timer does at each reporting interval.
        /// </summary>
        public void FlushNotifications()
        {
            ProcessNotificationQueue(queuedNotifications);
        }

        #endregion

        #region Methods

        internal virtual PairList<string, string> GetCommonParams(string notificationType)
        {
            PairList<string, string> reusePairList;
            // The first request for a type builds and stores the list. Each request returns a copy
            // of it.
            if (commonEventTypeParam.ContainsKey(notificationType))
            {
                commonEventTypeParam.TryGetValue(notificationType, out reusePairList);
            }
            else
            {
                // Uses the working area of the primary screen at the time of the first call, so a
                // 1920x1040 area gives "1920x1040". Later resolution changes are not picked up for
                // that type.
                string resolution = string.Format("{0}x{1}", Screen.PrimaryScreen.WorkingArea.Width,
                                                  Screen.PrimaryScreen.WorkingArea.Height);
                reusePairList = new PairList<string, string>
                                {
                                    {"v", "1"},
                                    {"tid", identity.ToString()},
                                    {"cid", clientIdentity},
                                    {"t", notificationType},
                                    {"an", appName},
                                    {"av", clientVersion.ToString()},
                                    {"sr", resolution},
                                    {"ul", Thread.CurrentThread.CurrentUICulture.Name.ToLower()},
                                };
                commonEventTypeParam.Add(notificationType, reusePairList);
            }
            
            var commonParams = new PairList<string, string>();
            commonParams.AddRange(reusePairList);
            return commonParams;
        }

        /// <summary>
        ///     Processes all queued notification in parallel.
        /// </summary>
        /// <param name="notifications">The notifications.</param>
        internal virtual void ProcessNotificationInParallel(Queue<AnalyticsNotification> notifications)
        {
            // Concurrent so that the parallel loop bodies can record failures without locking.
            var exceptions = new ConcurrentQueue<Exception>();

            // Takes what is queued now; what is enqueued meanwhile waits for the next flush. The
            // queue is cleared even when sends fail, so failed notifications are dropped and never
            // retried. Each notification gets its own request, and they run in no fixed order.
            AnalyticsNotification[] sending;
            lock (notifications)
            {
                sending = notifications.ToArray();
                notifications.Clear();
            }
            Parallel.ForEach(sending, notification =>
                    {
                        try
                        {
                            HttpWebRequest request = CreateRequest(AnalyticsUri);
                            WritePayloadToRequest(request, notification.Payload);

                            using (var response = request.GetResponse() as HttpWebResponse)
                            {
                                // An as-cast yields null for a non-HTTP response, which is turned
                                // into a recorded failure instead of a NullReferenceException.
                                if (response == null) throw new InvalidProgramException("Did not get HttpWebResponse when making a HttpWebRequest");

                                // Analytics requests will always result in a OK, Accepted, Created, or generic Success(2XX) and an empty output body
                                // so we should just consume the response
                                var statusCode = response.StatusCode;
                                var statusDescription = response.StatusDescription;
                                // The body is read to the end and disposed so the connection is
                                // released for reuse.
                                using (Stream responseStream = response.GetResponseStream())
                                {
                                    if (responseStream != null)
                                        using (var sr = new StreamReader(responseStream))
                                            sr.ReadToEnd();
                                }

                                // The 2xx codes listed here are treated as success. Non-2xx codes
                                // normally raise WebException from GetResponse, and the catch
                                // records it.
                                switch (statusCode)
                                {
                                    case HttpStatusCode.OK:
                                    case HttpStatusCode.Accepted:
                                        break;
                                    default:
                                        if (statusCode != HttpStatusCode.Created && statusCode != HttpStatusCode.NoContent && statusCode != HttpStatusCode.ResetContent && statusCode != HttpStatusCode.PartialContent)
                                        {
                                            var ex = new Exception(string.Format("Got HttpStatusCode {0} and description {1}", statusCode, statusDescription));
                                            exceptions.Enqueue(ex);
                                        }
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures are collected so that one failed request does not stop the
                            // others.
                            exceptions.Enqueue(e);
                        }
                    });
            if (exceptions.Count > 0)
                throw new AggregateException(exceptions);
        }

        /// <summary>
        ///     Prepares the web request for analytics.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns>The request for the provided URI</returns>
        protected virtual HttpWebRequest CreateRequest(Uri uri)
        {
            return WebRequest.Create(uri) as HttpWebRequest;
        }

        private void WritePayloadToRequest(HttpWebRequest request, string payload)
        {
            // The measurement payload goes in the POST body. The method must be set before
            // GetRequestStream is called.
            request.Method = "POST"; // don't use the default GET
            request.UserAgent = CreateUserAgentString();

            // write the payload body
            byte[] body = Encoding.UTF8.GetBytes(Uri.EscapeUriString(payload));
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }

        /// <summary>
        ///     Creates a user agent string based on current OS and CLR for Bravaza SaaS.
        /// </summary>
        /// <returns>The user agent string.</returns>
        private string CreateUserAgentString()
        {
            Version os = Environment.OSVersion.Version;
            // Example: on 64-bit Windows 6.1 with CLR 4.0.30319.42000 this gives "...Windows NT
            // 6.1; WOW64; Trident/5.0; .NET CLR 4.0.30319.42000".
            return string.Format(
                    "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT {0}.{1}; {2}Trident/5.0; .NET CLR {3}",
                    os.Major, os.Minor, Environment.Is64BitOperatingSystem ? "WOW64; " : string.Empty,
                    Environment.Version
                    );
        }

        /// <summary>
        ///     Processes the notification queue.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <exception cref="System.ArgumentException">
        ///     The Time callback got invalid type. Expected BlockingCollection.
        ///     -state
        /// </exception>
        private void ProcessNotificationQueue(object state)
        {
            // Expects the notification queue as the timer state. Any other object throws, even
            // though the message names a different type.
            var notificationQueue = state as Queue<AnalyticsNotification>;
            if (notificationQueue == null)
                throw new ArgumentException("The Time callback got invalid type. Expected BlockingCollection.", "state");
            // Skips the whole flush while offline. The queue keeps growing until the connection
            // comes back.
            if(connectionMonitor.OnlineStatus < OnlineLevel.Online) return;
            try
            {
                ProcessNotificationInParallel(notificationQueue);
            }
            catch (AggregateException ae)
            {
                // Each failed request is logged separately as a warning. Nothing is rethrown, so a
                // timer callback never throws because of send failures.
                foreach (Exception ex in ae.InnerExceptions)
                {
                    Logger.Warn("Failed making request to Google Analytics", ex);
                }
            }
        }

        #endregion
    }
}

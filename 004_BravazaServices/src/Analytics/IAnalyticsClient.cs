using System;

namespace Bravaza.Services.Analytics
{
    /// <summary>
    /// Queues anonymous usage notifications and sends them to the analytics server.
    /// </summary>
    public interface IAnalyticsClient
    {
        void NotifyEvent(IAnalyticsCategory category, string eventAction, int? eventValue = null, string eventLabel = "");

        void NotifyException(Exception exception, bool isFatal = false);

        void NotifyAppView(string viewName);

        void NotifyTiming(IAnalyticsCategory category, string timingName, long? timeUsed = null, long? serverTime = null, string timingLabel = "");

        /// <summary>
        /// Sends what is queued now.
        /// </summary>
        void FlushNotifications();
    }
}

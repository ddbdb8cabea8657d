using System;

namespace Bravaza.Services
{
    /// <summary>
    /// Watches whether the Bravaza service can be reached.
    /// </summary>
    public interface IConnectionMonitor
    {
        /// <summary>
        /// Raised when OnlineStatus changes.
        /// </summary>
        event EventHandler OnlineStatusChanged;

        OnlineLevel OnlineStatus { get; }

        /// <summary>
        /// True when the Bravaza service can be reached.
        /// </summary>
        bool ServiceAvailable { get; }
    }
}

namespace Bravaza.Model.VersionCheck
{
    /// <summary>
    /// Defines a method for update version notifications
    /// </summary>
    public interface IVersionUpdateNotification
    {
        /// <summary>
        /// Notifies the update.
        /// </summary>
        /// <param name="versionInfo">The version info.</param>
        void NotifyUpdate (BravazaVersionInfo versionInfo);
    }
}

using System;
using Bravaza.Model.CloudProvider;
using Bravaza.Model.Filesystem;
using Bravaza.Model.UserContact;
using Bravaza.Services;
using Bravaza.Services.Analytics;
using Bravaza.Services.Configuration;

namespace Bravaza.Model
{
    /// <summary>
    /// Container for the entire data in the client application
    /// </summary>
    public interface IBravazaAppContext : IDisposable
    {
        /// <summary>
        /// Gets or sets the current user. The current user contains the user's cache of contacts, stores and protected folders
        /// </summary>
        IUser CurrentUser { get; set; }

        /// <summary>
        /// The context is IDisposable. BravazaAppContextFactory.ReleaseAppContext disposes the
        /// shared instance and clears it, so AppContext throws until a new one is set. SessionKey
        /// is described as derived from SessionHash, yet both have independent setters.
        /// </summary>
        IBravazaConfiguration Configuration { get; set; }

        /// <summary>
        /// The session ID of the current user
        /// </summary>
        string SessionId { get; set; }

        /// <summary>
        /// The session hash of the current user. Used for mutual awareness of session (Bravaza and Outlook plugin)
        /// </summary>
        long SessionHash { get; set; }

		/// <summary>
		/// A derivative of the session hash used for encrypting the session id so it can be stored persistent.
		/// </summary>
		byte[] SessionKey { get; set; }

        /// <summary>
		/// A preconfigured analytics client. <see cref="IAnalyticsClient"/> 
		/// </summary>
		IAnalyticsClient Analytics { get; }

        /// <summary>
        /// Symmetric crypto service
        /// </summary>
        ISymmetricCryptService SymmetricCryptService { get; set; }

        /// <summary>
        /// UserFactory and Analytics have getters only, so callers cannot replace them through this
        /// interface, unlike the settable services around them.
        /// </summary>
        IUserFactory UserFactory { get; }
        
        /// <summary>
        /// For using platform specific methods to access the cloud.
        /// Setting this "Should Be up and running" so the Path has to be set
        /// <exception cref="CloudProviderException">throws CloudProviderException when try to set it on error.</exception>
        /// </summary>
        ILocalFileSystemProvider LocalFsProvider { get; set; }

        /// <summary>
        /// Path of the Bravaza encrypted files
        /// </summary>
        System.IO.DirectoryInfo BravazaPath { get; set; }

        /// <summary>
        /// Path of the Bravaza encrypted files.
        /// Setting the Path will result in recalculating the value.
        /// </summary>
        System.IO.DirectoryInfo BravazaPathSafe { get; }

        /// <summary>
        /// Should be set after the first login.
        /// The DeviceId will be saved for later usage.
        /// </summary>
        string DeviceId { get; set; }
    }
}

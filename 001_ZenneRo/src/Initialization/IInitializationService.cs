/*
 * Defines a service that runs application initialization and user initialization, each with its
 * own running flag and property-changed event. Failures during application initialization are
 * reported through ExceptionEventHandler, and a version-check service and available credential are
 * exposed to callers.
 */
using System;
using System.ComponentModel;

using Bravaza.Model.VersionCheck;
using Bravaza.Services.Configuration;
using ZenneRo.ViewModels;

namespace ZenneRo.Initialization
{
    /// <summary>
    /// Delegate to report an exception raised during initialization.
    /// </summary>
    public delegate void ExceptionEventHandler(object sender, Exception e);

    /// <summary>
    /// Initializes the application and the signed in user.
    /// </summary>
    public interface IInitializationService
    {
        event PropertyChangedEventHandler ApplicationInitializationChanged;

        event ExceptionEventHandler ApplicationInitializationError;

        event PropertyChangedEventHandler UserInitializationChanged;

        UserCredential AvailableUsername { get; }

        IVersionCheck VersionCheckService { get; }

        bool IsAppInitRunning { get; }

        bool IsApplicationInitialized { get; }

        /// <summary>
        /// Unlike IsAppInitRunning, callers can set this flag as well as read it.
        /// </summary>
        bool IsUserInitRunning { get; set; }

        void ApplicationInit(IVersionUpdateNotification versionUpdateNotification);

        void UserInit(UserInfoVM userVm, UserCredential userCredential);
    }
}

// Stands in for CefSharp 1.x (the embedded Chromium browser): the process-wide start and stop of
// the browser engine and the settings it starts with.
namespace CefSharp
{
    /// <summary>
    /// The browser engine of the process. It is started once and stays up until Shutdown.
    /// </summary>
    public static class CEF
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Starts the engine; false when it already runs.
        /// </summary>
        public static bool Initialize(Settings settings)
        {
            if (IsInitialized)
            {
                return false;
            }

            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    /// <summary>
    /// Settings the engine starts with.
    /// </summary>
    public class Settings
    {
        public string CachePath { get; set; }

        public bool AutoDetectProxySettings { get; set; }

        public bool PackLoadingDisabled { get; set; }

        public string Locale { get; set; }

        public string LogFile { get; set; }
    }

    /// <summary>
    /// Settings of one browser view.
    /// </summary>
    public class BrowserSettings
    {
        public bool PluginsDisabled { get; set; }

        public bool JavaDisabled { get; set; }

        public bool WebGlDisabled { get; set; }

        public bool DeveloperToolsDisabled { get; set; }

        public bool JavaScriptCloseWindowsDisallowed { get; set; }
    }
}

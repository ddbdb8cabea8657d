using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using log4net;

namespace ZenneRo.Initialization
{
    /// <summary>
    /// Starts a downloaded installer.
    /// </summary>
    public static class InstallerHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstallerHelper));

        /// <summary>
        /// Runs the installer through msiexec. True when msiexec has started, false when it cannot
        /// start.
        /// </summary>
        public static bool StartInstallerProcess(FileInfo installer)
        {
            try
            {
                var process = Process.Start("msiexec", "/i \"" + installer.FullName + "\"");
                return process != null;
            }
            catch (Win32Exception e)
            {
                Log.Warn("msiexec could not start", e);
                return false;
            }
            catch (InvalidOperationException e)
            {
                Log.Warn("msiexec could not start", e);
                return false;
            }
        }
    }
}

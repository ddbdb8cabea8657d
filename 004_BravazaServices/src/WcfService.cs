/*
 * Handles requests that arrive over the pipe. Send wraps a path in a DirectoryInfo and runs the
 * share command. Share runs the callback set by WcfServer.Init on a background task with the
 * directory and window handle, and shows any error text it returns in a message box. The other
 * commands open a web page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Bravaza.Services;
using System.Windows.Forms;

namespace Bravaza.Services
{
    /// <summary>
    /// PerCall creates a new service object for each request, so the only state shared between
    /// requests is the static Callback.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    internal class WcfService : IWcfService
    {
        public static Func<DirectoryInfo, IntPtr, string> Callback { private get; set; }

        public string Send(string path, IntPtr hwnd)
        {
            return Execute(Command.Share, hwnd, new DirectoryInfo(path));
        }

        public string Execute(Command command, IntPtr hwnd, DirectoryInfo directoryInfo = null)
        {
            switch (command)
            {
                case Command.Share:
                    Task.Factory.StartNew(() =>
                    {
                        string message = Callback(directoryInfo, hwnd);
                        if (!String.IsNullOrEmpty(message))
                            MessageBox.Show(message, "Share error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    // The empty string is returned at once, before the callback has finished, so
                    // the caller never receives the callback's message.
                    return String.Empty;
                case Command.Feedback:
                    Process.Start("http://www.bravaza.example/link/feedback");
                    // Every command other than Share returns null.
                    return null;
                case Command.HelpDesk:
                    Process.Start("http://www.bravaza.example/link/bravaza-for-dropbox");
                    return null;
                default:
                    return null;
            }
        }
    }
}

using System;
using System.IO;
using System.ServiceModel;

namespace Bravaza.Services
{
    /// <summary>
    /// Windows Communication Foundation Service definition
    /// </summary>
    [ServiceContract()]
    public interface IWcfService
    {
        /// <summary>
        /// Sends the WCF request.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="hwnd">The HWND.</param>
        /// <returns>The response.</returns>
        [OperationContract()]
        string Send(string path, IntPtr hwnd);

        /// <summary>
        /// Runs a command; Share opens the share window for the directory.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="directoryInfo">The directory to share.</param>
        /// <returns>The response.</returns>
        [OperationContract()]
        string Execute(Command command, IntPtr hwnd, DirectoryInfo directoryInfo = null);
    }
}

using System;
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
    }
}

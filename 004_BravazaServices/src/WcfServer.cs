/*
 * Hosts the named-pipe service in-process. Init stores the callback on the service type, then
 * creates and opens one shared host on its first call. Stop closes the host and clears the shared
 * instance, so a later Init starts a new one.
 */
using System;
using System.IO;
using System.ServiceModel;
using Bravaza.Services;
using System.Windows.Forms;

namespace Bravaza.Services
{
    public class WcfServer
    {
        private ServiceHost _serviceHost;

        static WcfServer instance;

        public void Start()
        {
            _serviceHost = new ServiceHost(typeof(WcfService), new Uri("net.pipe://localhost"));
            _serviceHost.AddServiceEndpoint(typeof(IWcfService), new NetNamedPipeBinding(), "bravaza");
            _serviceHost.Open();
            Console.WriteLine("Server : running");
        }

        public void Stop() {
            if(_serviceHost != null)
                _serviceHost.Close();
            instance = null;
        }

        public static WcfServer Init(Func<DirectoryInfo, IntPtr, string> callback)
        {
            // The callback is replaced on every call, even when the server is already running.
            WcfService.Callback = callback;

            if(instance == null)
            {
                instance = new WcfServer();
                instance.Start();
            }
            
            return instance;
        }
    }
}

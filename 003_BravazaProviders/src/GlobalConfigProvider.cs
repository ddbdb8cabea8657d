using System;

namespace Bravaza.Providers
{
    /// <summary>
    /// The configuration shared by all users of this machine. It holds no open resource; Dispose
    /// drops the instance.
    /// </summary>
    public class GlobalConfigProvider : IDisposable
    {
        private static GlobalConfigProvider _instance;

        public static GlobalConfigProvider Instance
        {
            get { return _instance ?? (_instance = new GlobalConfigProvider()); }
        }

        public void Dispose()
        {
            _instance = null;
        }
    }
}

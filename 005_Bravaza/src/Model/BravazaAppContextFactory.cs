/*
 * Holds one process-wide app context in a static field. The setter stores it, and the getter
 * throws IllegalStateException until a context has been set. ReleaseAppContext disposes the
 * context and clears the field, so reads throw again afterwards.
 */
using Bravaza.Properties;

namespace Bravaza.Model
{
	public static class BravazaAppContextFactory
    {
        private static IBravazaAppContext _appContext;

        public static IBravazaAppContext AppContext
        {
            get
            {
                if (_appContext == null)
                {
                    throw new IllegalStateException(Resources.AppContextNotInitialized);
                }
                return _appContext;
            }
            set { _appContext = value; }
        }

        public static bool IsInitialized()
        {
            return _appContext == null ? false : true;
        }

        public static void ReleaseAppContext()
        {
            if (_appContext != null)
            {
                _appContext.Dispose();
                // Cleared after disposal, so IsInitialized reports false and a new context must be
                // assigned.
                _appContext = null;
            }
        }
    }
}

/*
 * Holds one store secret: a key index, a key container and the secret bytes, with an optional
 * store guid. All are set only through the constructor.
 */
using Bravaza.Common;

namespace Bravaza
{
    public class StoreSecret
    {
        #region Fields

        private int _keyIndex;
        private byte[] _keyContainer;
        private byte[] _secret;
        private BravazaGuid _storeGuid;

        #endregion

        #region Constructors

        /// <summary>
        /// storeGuid defaults to null, so a secret created without it reports a null StoreGuid.
        /// </summary>
        public StoreSecret(int keyIndex, byte[] keyContainer, byte[] secret, BravazaGuid storeGuid = null)
        {
            _keyIndex = keyIndex;
            _keyContainer = keyContainer;
            _secret = secret;
            _storeGuid = storeGuid;
        }

        #endregion

        #region Public properties

        public int KeyIndex
        {
            get { return _keyIndex; }
        }

        public byte[] KeyContainer
        {
            get { return _keyContainer; }
        }

        /// <summary>
        /// Returns the stored array itself, so callers can change its bytes even though the
        /// property has no setter.
        /// </summary>
        public byte[] Secret
        {
            get { return _secret; }
        }

        public BravazaGuid StoreGuid
        {
            get { return _storeGuid; }
        }

        #endregion
    }
}

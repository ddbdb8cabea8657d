/*
 * Holds a public key string with its private key bytes; the private parameterless constructor
 * chains to the public one with both values null.
 */
using System;

namespace Bravaza
{
    public class KeyPair
    {
        //Used by serializing.
        [Obsolete("Only for use by XmlSerializer")]
        private KeyPair() : this(null, null)
        {
        }

        public KeyPair(string publicKey, byte[] privateKey)
        {
            PublicKey = publicKey;
            PrivateKey = privateKey;
        }

        public string PublicKey { get; set; }
        public byte[] PrivateKey { get; set; }
    }
}

/*
 * Declares symmetric encryption for byte arrays, UTF-8 text, Base64 text and streams, each with a
 * matching decrypt call, plus a progress event for stream work.
 */
using System.ComponentModel;
using System.IO;

namespace Bravaza.Services
{
    /// <summary>
    /// Symmetric encryption of data and streams, with a given key or the service's own key. The
    /// stream methods return the MD5 of the plain input.
    /// </summary>
    public interface ISymmetricCryptService
    {
        event ProgressChangedEventHandler CryptProgressEvent;

        int BufferSize { get; }

        byte[] CreateKey();

        byte[] EncryptStream(Stream inputStream, Stream outputStream, byte[] key, string guid);
        byte[] EncryptStream(Stream inputStream, Stream outputStream, byte[] key, bool doCloseStream, string guid);
        byte[] EncryptStreamNewKey(Stream inputStream, Stream outputStream, string guid);
        byte[] Encrypt(byte[] data, byte[] key);
        byte[] Encrypt(byte[] data);
        /// <summary>
        /// EncryptNewKey and EncryptUTF8TextNewKey hand the key they made back through out; the
        /// caller must keep it to pass to Decrypt or DecryptUTF8 later.
        /// </summary>
        byte[] EncryptNewKey(byte[] decryptedBytes, out byte[] key);
        byte[] EncryptUTF8Text(string text, byte[] key);
        byte[] EncryptUTF8TextNewKey(string text, out byte[] key);
        /// <summary>
        /// EncryptToBase64 and DecryptBase64 take no key and are meant to be used as a pair.
        /// </summary>
        string EncryptToBase64(string decryptedString);

        byte[] Decrypt(byte[] encryptedData, byte[] key);
        byte[] Decrypt(byte[] encryptedData);
        string DecryptUTF8(byte[] dataToDecrypt, byte[] keyUsed);
        string DecryptBase64(string encryptedString);
        void DecryptStream(Stream encryptedStream, Stream outputStream, byte[] key, string guid);
        void DecryptStream(Stream encryptedStream, Stream outputStream, byte[] key, bool doCloseStream, string guid);
    }
}

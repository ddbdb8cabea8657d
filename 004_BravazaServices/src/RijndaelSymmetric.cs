using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Security;
using System.ComponentModel;

namespace Bravaza.Services {
    /// <summary>
    /// This class uses a symmetric key algorithm Rijndael/AES to encrypt and 
    /// decrypt data. As long as encryption and decryption routines use the same key,
    /// this service is able to encrypt and decrypt data.
    /// Due to a good and fast performance, it is appropriate for encrypting and
    /// decrypting data streams of various size.
    /// </summary>
    public class RijndaelSymmetric : ISymmetricCryptService {
        #region fields to include

        /// <summary>
        /// Gets the application Initialization Vector (IV) as UTF8 encoded byte array
        /// </summary>
        public static Byte[] ApplicationIVString
        {
            get
            {
                // Each call builds a new array, so a caller that changes it cannot alter the IV
                // used here.
                return Encoding.UTF8.GetBytes(IVString);
            }
        }

        /// <summary>
        /// Every algorithm created by InitializeAlgorithm gets this same IV. Decryption depends on
        /// it matching the IV used at encryption.
        /// </summary>
        private readonly Byte[] _derivedIV = Encoding.UTF8.GetBytes(IVString);
        /// <summary>
        /// 262144 bytes are read per block in HandleStreamCrypt, so the progress event fires once
        /// per block of that size.
        /// </summary>
        private const int DefaultBuffersize = 1024 * 256; //256kB RAM per file...
        #endregion

        /// <summary>
        /// This lock is static, so all crypt work is serialized across every instance. Monitor
        /// locks are reentrant, which lets the nested public-to-private calls take it again without
        /// blocking.
        /// </summary>
        private static object cryptLock = new object();

        /// <summary>
        /// Salt, IterationCount, Hashname and KeyLength together fix the derived key. Changing any
        /// of them makes data encrypted with earlier passphrase keys undecryptable.
        /// </summary>
        private const string Salt = "salt"; //should be same for every encryption services due to using the same User credentials!
        private const int IterationCount = 100;
        private const string Hashname = "SHA1";
        private const string IVString = "asdfghjkasdfghjk"; //16 chars = 128 bit
        /// <summary>
        /// 32 bytes gives a 256-bit key.
        /// </summary>
        private const int KeyLength = 32;

        private static ISymmetricCryptService _instance;
        /// <summary>
        /// A half-baked Singleton implementation, use at your own RISK!
        /// </summary>
        public static ISymmetricCryptService Instance {
            // This is null until CreatePassphraseSymmetricService runs, and each call to it
            // replaces the value.
            get { return _instance; }
        }

        /// <summary>
        /// Factory method for returning a symmetric service backed by a PBKDF generated key
        /// </summary>
        /// <param name="passphrase">a phrase which will be used for generating the key</param>
        /// <returns></returns>
        public static ISymmetricCryptService CreatePassphraseSymmetricService(SecureString passphrase) {
            // An empty passphrase is rejected with ArgumentNullException as well as a null one.
            if (passphrase.IsNullOrEmpty()) {
                throw new ArgumentNullException("passphrase", "Empty passphrase!");
            }

            var salt = Encoding.UTF8.GetBytes(Salt);
            // The derivation is deterministic, so the same passphrase always yields the same key.
            var pbkdf = new PasswordDeriveBytes(passphrase.GetBytes(), salt) {
                    IterationCount = IterationCount,
                    HashName = Hashname
                };

            var instance = new RijndaelSymmetric();
            // This replaces the random key from the constructor. The instance key and the
            // algorithm key start out as the same derived key.
            instance._sa.Key = instance._instanceKey = pbkdf.GetBytes(KeyLength);
            instance._sa.IV = Encoding.UTF8.GetBytes(IVString);

            _instance = instance;

            return instance;
        }

        public static ISymmetricCryptService CreatePassphraseSymmetricService(SecureString passphrase, out byte[] key) {
            var service = (RijndaelSymmetric)CreatePassphraseSymmetricService(passphrase);
            // Returns the passphrase-derived key before any other call can replace the algorithm
            // key.
            key = service._sa.Key;
            return service;
        }

        /// <summary>
        /// Generates a new random key.
        /// Public function that initializes the algorithm and returns the key.
        /// </summary>
        /// <returns>A key for private using. This will not return the same key on successive calls.</returns>
        public byte[] CreateKey() {
            lock (cryptLock) {
                // This replaces the algorithm with a new random key but leaves _instanceKey
                // unchanged, so later key-less calls still use the old instance key.
                InitializeAlgorithm();
                return _sa.Key;
            }
        }

        public int BufferSize {
            get { return _bufferSize; }
        }

        private readonly int _bufferSize;

        /// <summary>
        /// Symmetric crypto class to be used by class methods.
        /// </summary>
        private SymmetricAlgorithm _sa;

        /// <summary>
        /// The key of the methods that take none; calls with their own key or a new key leave it
        /// as it is.
        /// </summary>
        private byte[] _instanceKey;

        public event System.ComponentModel.ProgressChangedEventHandler CryptProgressEvent;

        private RijndaelSymmetric(int bufferSize) {
            _bufferSize = bufferSize;
            // The constructor's random key becomes the instance key unless a passphrase factory
            // overwrites it.
            InitializeAlgorithm();
            _instanceKey = _sa.Key;
        }

        public RijndaelSymmetric() : this(DefaultBuffersize) {
        }

        /// <summary>
        /// This overload always closes outputStream. The four-argument DecryptStream never does.
        /// </summary>
        public byte[] EncryptStream(Stream inputStream, Stream outputStream, byte[] key, string guid) {
            lock (cryptLock) {
                // The algorithm key stays set to this key after the call returns.
                _sa.Key = key;
                return HandleStreamCrypt(inputStream, outputStream, _sa.CreateEncryptor(), true, guid);
            }
        }

        /// <summary>
        /// Does the encryption on the stream, sets the key.
        /// </summary>
        /// <param name="inputStream">input stream, forward read-access requirement</param>
        /// <param name="outputStream">output stream, which gets the ciphertext</param>
        /// <param name="key">key</param>
        /// <param name="doCloseStream"><code>true</code>, close the destination stream; <code>false</code> in all other cases</param>
        /// <returns>the digest of the encrypted input stream</returns>
        public byte[] EncryptStream(Stream inputStream, Stream outputStream, byte[] key, bool doCloseStream, string guid) {
            lock (cryptLock) {
                _sa.Key = key;
                return HandleStreamCrypt(inputStream, outputStream, _sa.CreateEncryptor(), doCloseStream, guid);
            }
        }

        /// <summary>
        /// Encrypts a given stream with a newly generated key.
        /// </summary>
        /// <param name="inputStream">stream to encrypt</param>
        /// <param name="outputStream">stream to output the encrypted data</param>
        /// <returns>the key used for encryption</returns>
        public byte[] EncryptStreamNewKey(Stream inputStream, Stream outputStream, string guid) {
            lock (cryptLock) {
                InitializeAlgorithm();
                // The nested call takes cryptLock again, which is allowed because the lock is
                // reentrant, and encrypts with the random key just created.
                EncryptStream(inputStream, outputStream, _sa.Key, guid);
                return _sa.Key;
            }
        }

        /// <summary>
        /// This routine can encrypt a byte array with the given key
        /// </summary>
        /// <param name="data">byte array containing the data to encrypt</param>
        /// <param name="key">byte array containing the key used for encryption</param>
        /// <returns>encrypted data as byte array</returns>
        public byte[] Encrypt(byte[] data, byte[] key) {
            lock (cryptLock) {
                _sa.Key = key;
                return EncryptBytes(data);
            }
        }

        /// <summary>
        /// This routine can encrypt a byte array with the instance key
        /// </summary>
        /// <param name="data">byte array containing the data to encrypt</param>
        /// <returns>encrypted data as byte array</returns>
        public byte[] Encrypt(byte[] data) {
            // Uses the constructor's random key or the passphrase-derived key, never a key
            // produced by the NewKey methods.
            return Encrypt(data, _instanceKey);
        }

        /// <summary>
        /// Encrypts the given bytes with a newly generated key.
        /// </summary>
        /// <param name="decryptedBytes">a byte array to be encrypted</param>
        /// <param name="key">key used as out ref to store new key used for encryption</param>
        /// <returns>the encrypted data</returns>
        public byte[] EncryptNewKey(byte[] decryptedBytes, out byte[] key) {
            lock (cryptLock) {
                // The new random key does not become the instance key, so the caller must keep the
                // returned key to decrypt.
                InitializeAlgorithm();
                byte[] encryptedBytes = EncryptBytes(decryptedBytes);
                key = _sa.Key;

                return encryptedBytes;
            }
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the given text with the given key.
        /// </summary>
        /// <param name="text">a text to be encrypted</param>
        /// <param name="key">symmetric key used for encryption</param>
        /// <returns>the encrypted data</returns>
        public byte[] EncryptUTF8Text(string text, byte[] key) {
            return Encrypt(Encoding.UTF8.GetBytes(text), key);
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the given text with a newly generated key.
        /// </summary>
        /// <param name="text">a plaintext text to be encrypted</param>
        /// <param name="key">key used as out ref to store new key used for encryption</param>
        /// <returns>the encrypted data</returns>
        public byte[] EncryptUTF8TextNewKey(string text, out byte[] key) {
            return EncryptNewKey(Encoding.UTF8.GetBytes(text), out key);
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the given string with the instance key.
        /// Use DecryptBase64 to decode the string given by this routine.
        /// </summary>
        /// <param name="decryptedString"></param>
        /// <returns>a Base64 encoded string</returns>
        public string EncryptToBase64(string decryptedString) {
            return Convert.ToBase64String(EncryptUTF8Text(decryptedString, _instanceKey));
        }

        /// <summary>
        /// This routine is used to decrypt bytes (encrypted with this solution)
        /// </summary>
        /// <param name="encryptedData">bytes to be decrypted</param>
        /// <param name="key">key used for decryption</param>
        /// <returns>decrypted data</returns>
        public byte[] Decrypt(byte[] encryptedData, byte[] key) {
            //create key transformation object
            lock (cryptLock) {
                _sa.Key = key;
                //decrypt it

                var outputStream = new MemoryStream();
                var inputStream = new MemoryStream(encryptedData);
                HandleStreamCrypt(inputStream, outputStream, _sa.CreateDecryptor(), true, null);
                // HandleStreamCrypt has already closed outputStream, but ToArray still returns the
                // contents of a closed MemoryStream.
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// This routine is used to decrypt bytes (encrypted with this solution) with the instance key
        /// </summary>
        /// <param name="encryptedData">bytes to be decrypted</param>
        /// <returns>decrypted data</returns>
        public byte[] Decrypt(byte[] encryptedData) {
            return Decrypt(encryptedData, _instanceKey);
        }

        /// <summary>
        /// This decrypts data encrypted with "EncryptUTF8Text". The key used for encryption must be the same!
        /// Returns the decrypted bytes read as a UTF-8 string.
        /// </summary>
        /// <param name="dataToDecrypt">byte array to be decrypted</param>
        /// <param name="keyUsed">key used for decryption</param>
        /// <returns>decrypted text</returns>
        public String DecryptUTF8(byte[] dataToDecrypt, byte[] keyUsed) {
            return Encoding.UTF8.GetString(Decrypt(dataToDecrypt, keyUsed));
        }

        /// <summary>
        /// This decrypts a string encrypted with "EncryptToBase64" using the instance key.
        /// Returns the decrypted bytes read as a UTF-8 string.
        /// </summary>
        /// <param name="encryptedString">Base64 encoded string to be decrypted</param>
        /// <returns>decrypted text</returns>
        public String DecryptBase64(string encryptedString) {
            return DecryptUTF8(Convert.FromBase64String(encryptedString), _instanceKey);
        }

        /// <summary>
        /// This routine is used to encrypt a byte array
        /// </summary>
        /// <param name="dataToEncrypt">byte array containing the data to encrypt</param>
        /// <returns>encrypted data as byte array</returns>
        private byte[] EncryptBytes(byte[] dataToEncrypt) {
            //encrypt it
            lock (cryptLock) {
                var outputStream = new MemoryStream();
                var inputStream = new MemoryStream(dataToEncrypt);
                HandleStreamCrypt(inputStream, outputStream, _sa.CreateEncryptor(), true, null);
                return outputStream.ToArray();
            }
        }

        public void DecryptStream(Stream encryptedStream, Stream outputStream, byte[] key, string guid) {
            // This overload leaves outputStream open, unlike the matching four-argument
            // EncryptStream.
            DecryptStream(encryptedStream, outputStream, key, false, guid);
        }

        /// <summary>
        /// This routine decrypts a stream into the output stream.
        /// </summary>
        /// <param name="encryptedStream">Encrypted stream</param>
        /// <param name="outputStream">output stream</param>
        /// <param name="key">key to be used for decryption</param>
        /// <param name="doCloseStream"></param>
        public void DecryptStream(Stream encryptedStream, Stream outputStream, byte[] key, bool doCloseStream, string guid) {
            lock (cryptLock) {
                //create key transformation object
                _sa.Key = key;
                // A wrong key or corrupted input can throw a CryptographicException when the final
                // block is flushed.
                HandleStreamCrypt(encryptedStream, outputStream, _sa.CreateDecryptor(), doCloseStream, guid);
            }
        }

        /// <summary>
        /// Wraps the event in a null-safe function
        /// </summary>
        protected void OnCryptProgress(int percentProgress, Object data) {
            if (CryptProgressEvent != null) {
                CryptProgressEvent(this, new ProgressChangedEventArgs(percentProgress, data));
            }
        }

        /// <summary>
        /// Creates a new Rijndael algorithm with a random key
        /// and the application Initialization Vector (IV).
        /// </summary>
        private void InitializeAlgorithm() {
            lock (cryptLock) {
                // Rijndael is AES ;)
                _sa = Rijndael.Create();
                // Rijndael.Create defaults to CBC mode with PKCS7 padding and a random key. Only
                // the IV is fixed here.
                _sa.IV = _derivedIV;
            }
        }

        /// <summary>
        /// This internal function is used to handle the hashing, encryption and decryption of all streams.
        /// A progress event is raised after every block read from the sourceStream passed as a parameter.
        /// </summary>
        /// <param name="sourceStream">stream being read. This stream will be closed after operation has completed!</param>
        /// <param name="destinationStream">where the crypt operations will be stored</param>
        /// <param name="transform">transform instance to be used on the data</param>
        /// <param name="doCloseStream"><code>true</code>, destinationStream will be closed after function being called.
        /// <code>false</code>, destination stream will not touched,
        /// it is up to the caller to close it and clean it up after usage ;-).
        /// </param>
        /// <returns>the MD5 hash of the source data</returns>
        private byte[] HandleStreamCrypt(Stream sourceStream, Stream destinationStream, ICryptoTransform transform, bool doCloseStream, string guid) {
            lock (cryptLock) {
                if (sourceStream == null) {
                    throw new ArgumentNullException("sourceStream", "Source stream is null!");
                }

                // The same progress object is passed with every event, and it always reports a
                // single file.
                var progress = new FileOperationProgress() {
                        FileNumber = 1,
                        TotalNumberOfFiles = 1,
                        FileSize = sourceStream.Length,
                        FileGuid = guid
                    };

                // Counting starts at the current position, so bytes before it are neither
                // processed nor hashed, and the progress figure includes them. The stream must
                // support Length and Position.
                var totalRead = sourceStream.Position;

                var maxOffset = sourceStream.Length;
                var inBlock = new byte[_bufferSize];


                try {
                    int bytesRead = 0;
                    var cs = new CryptoStream(destinationStream, transform, CryptoStreamMode.Write);
                    MD5 md5 = MD5.Create();

                    while (totalRead < maxOffset) {
                        bytesRead = sourceStream.Read(inBlock, 0, inBlock.Length);
                        totalRead += bytesRead;

                        cs.Write(inBlock, 0, bytesRead);
                        // For example, 262144 of 1048576 bytes reports 25. An empty source skips
                        // the loop, so the division never runs with zero.
                        OnCryptProgress(Convert.ToInt32((totalRead * 100) / maxOffset), progress);

                        // The hash covers the source bytes: plaintext when encrypting, ciphertext
                        // when decrypting.
                        md5.TransformBlock(inBlock, 0, bytesRead, inBlock, 0);
                    }

                    // A zero-length final block completes the hash. The offset passed with it has
                    // no effect.
                    md5.TransformFinalBlock(inBlock, bytesRead, 0);

                    // This writes the padded last block. Encrypting an empty source still yields
                    // one 16-byte padding block. The CryptoStream is never disposed, so this call
                    // is what completes the output, and it runs before the destination is closed.
                    cs.FlushFinalBlock();

                    return md5.Hash;
                }
                finally {
                    //the source stream is always closed here, the destination stream only if requested
                    sourceStream.Close();

                    // The source is closed even when an exception is thrown. The destination is
                    // closed only when the caller asked for it.
                    if (destinationStream != null) {
                        if (doCloseStream) {
                            destinationStream.Close();
                        }
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Bravaza.Common;
using Bravaza.Model.Filesystem;
using Bravaza.Services;
using log4net;

namespace Bravaza.Model
{
    /// <summary>
    /// Encrypted items in the cloud folder. An item starts with a header: the store guid and key
    /// index in plain, then the MD5 and the encrypted text of the descriptor, one "key=value" line
    /// per property. The store's key is the current user's secret of that store, opened with the
    /// user's private key, and encrypts through RijndaelSymmetric. A file's encrypted content
    /// follows from the first 1024-byte boundary after the header.
    /// </summary>
    public class FileCrypt : IFileCrypt
    {
        private const int BodyAlignment = 1024;
        private const string TimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        private static ILog logger;

        private readonly ISymmetricCryptService _crypt = new RijndaelSymmetric();
        private Dictionary<string, string> _properties = new Dictionary<string, string>();
        private byte[] _key;

        /// <summary>
        /// The encrypted root is not needed: each item names its own store.
        /// </summary>
        public FileCrypt(DirectoryInfo encryptedRoot)
        {
        }

        private static ILog Log
        {
            get { return logger ?? (logger = LogManager.GetLogger(typeof(FileCrypt))); }
        }

        public void ExtractMetadataAndDescriptor(Stream encrypted)
        {
            using (var reader = new BinaryReader(encrypted, Encoding.UTF8, true))
            {
                var storeGuid = new BravazaGuid(reader.ReadString());
                var keyIndex = reader.ReadInt32();
                var checksum = reader.ReadBytes(reader.ReadInt32());
                var descriptor = reader.ReadBytes(reader.ReadInt32());

                // GetStore throws StoreNotFoundException for a store the user does not know.
                var store = BravazaAppContextFactory.AppContext.CurrentUser.GetStore(storeGuid);
                _key = StoreKey(store, keyIndex);
                var text = _crypt.Decrypt(descriptor, _key);
                if (!MD5.Create().ComputeHash(text).SequenceEqual(checksum))
                {
                    throw new WrongDescriptorChecksumException();
                }
                _properties = Encoding.UTF8.GetString(text).Split('\n').Where(line => line.Contains('='))
                    .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
                _properties["store"] = storeGuid.ToString();
            }
        }

        public string GetProperty(string key)
        {
            string value;
            return _properties.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Throws WrongContentChecksumException when the decrypted content does not have the
        /// header's checksum.
        /// </summary>
        public void DecryptFile(Stream encrypted, FileInfo target)
        {
            using (var output = target.Open(FileMode.Create, FileAccess.Write))
            {
                _crypt.DecryptStream(encrypted, output, _key, false, GetProperty("guid"));
            }
            var checksum = GetProperty("checksum");
            if (checksum != null && !checksum.Equals(Checksum(target)))
            {
                throw new WrongContentChecksumException();
            }
        }

        /// <summary>
        /// The path is not written: a folder's place follows from its parent.
        /// </summary>
        public void EncryptFolder(IStore store, string name, string path, FileInfo output, BravazaGuid guid, BravazaGuid parentGuid,
                                  long descriptorVersion, DateTime created, DateTime modified)
        {
            _properties = Descriptor(name, guid, parentGuid, created, modified);
            _properties["descriptorVersion"] = descriptorVersion.ToString(CultureInfo.InvariantCulture);
            using (var stream = output.Open(FileMode.Create, FileAccess.Write))
            {
                WriteHeader(stream, store);
            }
        }

        /// <summary>
        /// A null contentVersion keeps the version of an encrypted source, else starts at 1; the
        /// descriptor version follows it. The encrypted path, plain path and native id are not
        /// written: they belong to the device.
        /// </summary>
        public void EncryptFile(IStore store, string name, long? contentVersion, FileInfo source, FileInfo output, BravazaGuid guid,
                                BravazaGuid parentGuid, string encryptedPath, string fullRelativePath, FileIdentity? nativeId,
                                DateTime created, DateTime modified, bool sourceIsEncrypted)
        {
            var plain = source;
            var body = new FileInfo(Path.GetTempFileName());
            try
            {
                long version = contentVersion ?? 1;
                if (sourceIsEncrypted)
                {
                    plain = new FileInfo(Path.GetTempFileName());
                    using (var encrypted = source.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        ExtractMetadataAndDescriptor(encrypted);
                        SkipPadding(encrypted);
                        DecryptFile(encrypted, plain);
                    }
                    version = contentVersion ?? long.Parse(GetProperty("contentVersion"));
                }

                // The content is encrypted first, so that size and checksum are those of what was read.
                var key = StoreKey(store, store.Secrets.Count - 1);
                long size;
                byte[] checksum;
                using (var input = plain.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var encryptedBody = body.Open(FileMode.Create, FileAccess.Write))
                {
                    size = input.Length;
                    checksum = _crypt.EncryptStream(input, encryptedBody, key, false, guid.ToString());
                }

                _properties = Descriptor(name, guid, parentGuid, created, modified);
                _properties["size"] = size.ToString(CultureInfo.InvariantCulture);
                _properties["checksum"] = Hex(checksum);
                _properties["contentVersion"] = version.ToString(CultureInfo.InvariantCulture);
                _properties["descriptorVersion"] = version.ToString(CultureInfo.InvariantCulture);
                using (var stream = output.Open(FileMode.Create, FileAccess.Write))
                {
                    WriteHeader(stream, store);
                    stream.Write(new byte[BodyAlignment], 0, (int)((BodyAlignment - stream.Position % BodyAlignment) % BodyAlignment));
                    using (var encryptedBody = body.OpenRead())
                    {
                        encryptedBody.CopyTo(stream);
                    }
                }
                Log.DebugFormat("Encrypted {0} ({1} bytes) into {2}", fullRelativePath, size, output.FullName);
            }
            finally
            {
                body.Delete();
                if (sourceIsEncrypted)
                {
                    plain.Delete();
                }
            }
        }

        /// <summary>
        /// The store's newest key, the last of its secrets, encrypts the header; _key is left set
        /// to it.
        /// </summary>
        private void WriteHeader(Stream stream, IStore store)
        {
            var keyIndex = store.Secrets.Count - 1;
            _key = StoreKey(store, keyIndex);
            var text = Encoding.UTF8.GetBytes(string.Join("\n", _properties.Select(p => p.Key + "=" + p.Value)));
            var descriptor = _crypt.Encrypt(text, _key);
            var checksum = MD5.Create().ComputeHash(text);
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(store.StoreGuid.ToString());
                writer.Write(keyIndex);
                writer.Write(checksum.Length);
                writer.Write(checksum);
                writer.Write(descriptor.Length);
                writer.Write(descriptor);
            }
            _properties["store"] = store.StoreGuid.ToString();
        }

        /// <summary>
        /// The secret of the store at keyIndex as the current user sees it. A store without that
        /// secret, or a secret for another user, throws CryptographicException.
        /// </summary>
        private static byte[] StoreKey(IStore store, int keyIndex)
        {
            if (store.Secrets == null || keyIndex < 0 || keyIndex >= store.Secrets.Count)
            {
                throw new CryptographicException("No key " + keyIndex + " of store " + store.StoreGuid);
            }
            return RSACryptoService.PrivateKeyAsymmetricService.DecryptWithPrivateKey(store.Secrets[keyIndex]);
        }

        private static Dictionary<string, string> Descriptor(string name, BravazaGuid guid, BravazaGuid parentGuid, DateTime created, DateTime modified)
        {
            var properties = new Dictionary<string, string>
            {
                { "name", name },
                { "guid", guid.ToString() },
                { "created", Time(created) },
                { "modified", Time(modified) }
            };
            if (parentGuid != null)
            {
                properties["parent"] = parentGuid.ToString();
            }
            return properties;
        }

        /// <summary>
        /// UTC without a zone mark, so that DateTime.Parse reads it back unchanged.
        /// </summary>
        private static string Time(DateTime time)
        {
            return (time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time).ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        private static void SkipPadding(Stream stream)
        {
            stream.Seek((BodyAlignment - stream.Position % BodyAlignment) % BodyAlignment, SeekOrigin.Current);
        }

        /// <summary>
        /// The checksum a file's descriptor carries: the hex MD5 of its plain content.
        /// </summary>
        internal static string Checksum(FileInfo file)
        {
            using (var stream = file.OpenRead())
            {
                return Hex(MD5.Create().ComputeHash(stream));
            }
        }

        internal static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}

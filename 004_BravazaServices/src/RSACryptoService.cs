using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Bravaza.Services
{
    /// <summary>
    /// RSA encryption and signing over a key taken from a certificate or from a PKCS#12 key
    /// container. The data is padded with PKCS#1 v1.5.
    /// </summary>
    public class RSACryptoService : IAsymmetricCryptService
    {
        private const int KeySize = 2048;

        private readonly RSACryptoServiceProvider _rsa;
        private readonly X509Certificate2 _certificate;

        /// <summary>
        /// The private-key service of the user who is logged in; set at login.
        /// </summary>
        public static IAsymmetricCryptService PrivateKeyAsymmetricService { get; set; }

        /// <summary>
        /// The certificate is needed only to export the key again as PKCS#12.
        /// </summary>
        public RSACryptoService(RSACryptoServiceProvider rsa, X509Certificate2 certificate = null)
        {
            _rsa = rsa;
            _certificate = certificate;
        }

        /// <summary>
        /// Opens a PKCS#12 key container with its password.
        /// </summary>
        public static RSACryptoService CreateFromKeyContainer(byte[] pkcs12, string password)
        {
            return (RSACryptoService)AsymmetricFactory.GetAsymmetricService(pkcs12, password.ToSecureString());
        }

        /// <summary>
        /// Creates a fresh RSA key pair with a self-signed certificate for the subject (for example
        /// "CN=name") and returns both as a PKCS#12 key container under the password. The
        /// container is encrypted with 3DES and RC2, which every X509Certificate2 can load.
        /// </summary>
        public static byte[] CreateKeyContainer(string subjectName, string password)
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, KeySize));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            var subject = new X509Name(subjectName);
            var certificateGenerator = new X509V3CertificateGenerator();
            certificateGenerator.SetSerialNumber(BigInteger.ProbablePrime(120, random));
            certificateGenerator.SetIssuerDN(subject);
            certificateGenerator.SetSubjectDN(subject);
            certificateGenerator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificateGenerator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            certificateGenerator.SetPublicKey(keys.Public);
            var certificate = certificateGenerator.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private, random));

            return SavePkcs12(keys.Private, certificate, password, random);
        }

        /// <summary>
        /// Reads the user's PKCS#12 from the directory: the file name, or "userName.pfx" when it
        /// is null.
        /// </summary>
        public static byte[] ReadPfxFromStore(DirectoryInfo directory, string userName, string fileName = null)
        {
            return File.ReadAllBytes(Path.Combine(directory.FullName, fileName ?? userName + ".pfx"));
        }

        /// <summary>
        /// Writes the user's certificate, PKCS#12 and certificate request to the directory as
        /// "userName.cer", "userName.pfx" and "userName.csr"; parts given as null are not written.
        /// </summary>
        public static void StoreCertificate(DirectoryInfo directory, string certificate, byte[] pfx, string csr, string userName)
        {
            string path = Path.Combine(directory.FullName, userName);
            if (certificate != null)
            {
                File.WriteAllText(path + ".cer", certificate);
            }
            if (pfx != null)
            {
                File.WriteAllBytes(path + ".pfx", pfx);
            }
            if (csr != null)
            {
                File.WriteAllText(path + ".csr", csr);
            }
        }

        /// <summary>
        /// Exports the certificate and its private key again as PKCS#12 under a new password,
        /// written as CreateKeyContainer writes it. X509Certificate2.Export under Mono pads the
        /// key's values into malformed integers when a value's top byte is zero, and such a
        /// container opens without its private key.
        /// </summary>
        public byte[] GeneratePkcs12FromRawData(SecureString password)
        {
            var keys = DotNetUtilities.GetRsaKeyPair(_rsa.ExportParameters(true));
            return SavePkcs12(keys.Private, DotNetUtilities.FromX509Certificate(_certificate), password.Unwrap(), new SecureRandom());
        }

        private static byte[] SavePkcs12(AsymmetricKeyParameter privateKey, Org.BouncyCastle.X509.X509Certificate certificate, string password, SecureRandom random)
        {
            var store = new Pkcs12StoreBuilder()
                .SetKeyAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .SetCertAlgorithm(PkcsObjectIdentifiers.PbewithShaAnd40BitRC2Cbc)
                .Build();
            store.SetKeyEntry("bravaza", new AsymmetricKeyEntry(privateKey), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), random);
                return stream.ToArray();
            }
        }

        public byte[] EncryptWithPublicKey(byte[] data)
        {
            return _rsa.Encrypt(data, false);
        }

        public byte[] DecryptWithPrivateKey(byte[] encryptedData)
        {
            return _rsa.Decrypt(encryptedData, false);
        }

        public byte[] Sign(byte[] sha1Hash)
        {
            return _rsa.SignHash(sha1Hash, CryptoConfig.MapNameToOID("SHA1"));
        }
    }
}

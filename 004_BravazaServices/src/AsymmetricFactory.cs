/*
 * Turns certificates into IAsymmetricCryptService instances. The PEM-text overload strips the
 * markers, decodes the base64 body, loads an X509Certificate2 and wraps its RSA public key,
 * caching the result per certificate string. The .pfx overload builds a new, uncached service that
 * holds both the private key and the certificate.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;

namespace Bravaza.Services
{
    public static class AsymmetricFactory
    {
        private static readonly ConcurrentDictionary<string, IAsymmetricCryptService> RsaInstanceMap = new ConcurrentDictionary<string, IAsymmetricCryptService>();
        private static readonly object CreateLock = new object();

        public static IAsymmetricCryptService GetAsymmetricService(string certificate)
        {
            var raw = certificate.Replace("-----BEGIN CERTIFICATE-----", string.Empty)
                .Replace("-----END CERTIFICATE-----", string.Empty).Trim();
            var rawData = System.Convert.FromBase64String(raw);

            // The cache key is the certificate text exactly as passed, markers and whitespace
            // included, so the same certificate formatted differently gets its own entry.
            if (RsaInstanceMap.ContainsKey(certificate))
            {
                return RsaInstanceMap[certificate];
            }

            // Only the creation is locked; the lookup above reads the concurrent map without it.
            lock (CreateLock)
            {
                var publicKeyCertificate = new X509Certificate2(rawData);
                // The cast throws InvalidCastException when the public key is not an
                // RSACryptoServiceProvider. If two callers both miss the cache, each builds a
                // service and the later assignment replaces the earlier one.
                RsaInstanceMap[certificate] = new RSACryptoService((RSACryptoServiceProvider)publicKeyCertificate.PublicKey.Key);
            }

            return RsaInstanceMap[certificate];
        }

        public static IAsymmetricCryptService GetAsymmetricService(byte[] privateKey, SecureString password)
        {
            // Load the .pfx file.
            X509Certificate2 certificate = new X509Certificate2(privateKey, password, X509KeyStorageFlags.Exportable);

            // Parameters for HSM.
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = "dummy";
            cspParameters.KeyNumber = 1;
            cspParameters.ProviderName = "Microsoft Strong Cryptographic Provider";
            cspParameters.ProviderType = 1;
            cspParameters.Flags = CspProviderFlags.UseExistingKey;
            cspParameters.KeyPassword = null;

            return new RSACryptoService((RSACryptoServiceProvider)(certificate.PrivateKey), certificate);
        }
    }
}

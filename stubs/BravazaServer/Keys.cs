// Stands in for the key handling of the Bravaza web services: signs the users' certificate
// requests and makes store key pairs (PKCS#12 with the legacy 3DES encryption that Mono can load).
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using KeyPair = Bravaza.Providers.StoreService.KeyPair;

namespace BravazaServer
{
    internal static class Keys
    {
        private static readonly SecureRandom Random = new SecureRandom();
        private static readonly X509Name IssuerName = new X509Name("CN=Bravaza stand-in");
        private static AsymmetricCipherKeyPair _issuer;

        public static byte[] NewSecret()
        {
            var secret = new byte[32];
            Random.NextBytes(secret);
            return secret;
        }

        /// <summary>
        /// Issues a PEM certificate for the key and subject of a PEM certificate request.
        /// </summary>
        public static string SignRequest(string csr)
        {
            var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(csr)).ReadObject();
            _issuer = _issuer ?? NewKeyPair();
            return Pem(Certificate(request.GetCertificationRequestInfo().Subject, request.GetPublicKey(), _issuer.Private));
        }

        /// <summary>
        /// A new store key pair: its certificate as PEM and its PKCS#12 protected by the password.
        /// </summary>
        public static KeyPair NewStoreKeyPair(string password)
        {
            var keys = NewKeyPair();
            var certificate = Certificate(new X509Name("CN=Bravaza store"), keys.Public, keys.Private);
            var store = new Pkcs12StoreBuilder()
                .SetKeyAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .SetCertAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                .Build();
            store.SetKeyEntry("store", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            var container = new MemoryStream();
            store.Save(container, password.ToCharArray(), Random);
            return new KeyPair { publicKey = Pem(certificate), keyContainer = container.ToArray() };
        }

        /// <summary>
        /// RSA (PKCS#1 v1.5) encryption with the public key of a PEM certificate.
        /// </summary>
        public static byte[] Encrypt(string certificate, byte[] data)
        {
            var cipher = new Pkcs1Encoding(new RsaEngine());
            cipher.Init(true, new X509CertificateParser().ReadCertificate(Encoding.ASCII.GetBytes(certificate)).GetPublicKey());
            return cipher.ProcessBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Checks an RSA signature (PKCS#1 v1.5 over SHA-1 of the data) with the public key of a
        /// PEM certificate.
        /// </summary>
        public static bool Verify(string certificate, byte[] data, byte[] signature)
        {
            var signer = SignerUtilities.GetSigner("SHA1WITHRSA");
            signer.Init(false, new X509CertificateParser().ReadCertificate(Encoding.ASCII.GetBytes(certificate)).GetPublicKey());
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(signature);
        }

        private static AsymmetricCipherKeyPair NewKeyPair()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 2048));
            return generator.GenerateKeyPair();
        }

        private static X509Certificate Certificate(X509Name subject, AsymmetricKeyParameter publicKey, AsymmetricKeyParameter signingKey)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, Random));
            generator.SetIssuerDN(signingKey == _issuer?.Private ? IssuerName : subject);
            generator.SetSubjectDN(subject);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetPublicKey(publicKey);
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", signingKey, Random));
        }

        private static string Pem(X509Certificate certificate)
        {
            return "-----BEGIN CERTIFICATE-----\n"
                + Convert.ToBase64String(certificate.GetEncoded(), Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n";
        }
    }
}

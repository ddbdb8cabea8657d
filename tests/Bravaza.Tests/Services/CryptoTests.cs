using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Bravaza.Services;
using Xunit;

namespace Bravaza.Tests.Services
{
    public class CryptoTests
    {
        [Fact]
        public void NewKeyContainerOpensEncryptsDecryptsAndReexportsUnderANewPassword()
        {
            byte[] pkcs12 = RSACryptoService.CreateKeyContainer("CN=alice", "0a1b2c");
            var service = RSACryptoService.CreateFromKeyContainer(pkcs12, "0a1b2c");

            byte[] secret = Encoding.UTF8.GetBytes("store secret");
            var certificate = new X509Certificate2(pkcs12, "0a1b2c");
            string pem = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.Export(X509ContentType.Cert)) + "\n-----END CERTIFICATE-----";
            byte[] encrypted = AsymmetricFactory.GetAsymmetricService(pem).EncryptWithPublicKey(secret);
            Assert.NotEqual(secret, encrypted);
            Assert.Equal(secret, service.DecryptWithPrivateKey(encrypted));

            byte[] rewrapped = service.GeneratePkcs12FromRawData(SecurityExtensions.ToSecureString("new password"));
            var reopened = RSACryptoService.CreateFromKeyContainer(rewrapped, "new password");
            Assert.Equal(secret, reopened.DecryptWithPrivateKey(encrypted));

            byte[] hash = SHA1.Create().ComputeHash(secret);
            byte[] signature = reopened.Sign(hash);
            Assert.True(((RSACryptoServiceProvider)certificate.PublicKey.Key).VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature));

            Assert.ThrowsAny<CryptographicException>(() => RSACryptoService.CreateFromKeyContainer(pkcs12, "wrong"));
            Assert.ThrowsAny<CryptographicException>(() => RSACryptoService.CreateFromKeyContainer(rewrapped, "0a1b2c"));
        }
    }
}

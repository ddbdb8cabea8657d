/*
 * Tests the RSA key-container round trip and the passphrase-based symmetric service. One test runs
 * a freshly created container and the stored ShortKeyContainer through the same helper. The helper
 * decrypts data encrypted with the certificate's public key, re-exports the private key under a
 * new password, signs a SHA1 hash and checks that wrong passwords are refused. The other test
 * checks that encrypting with a one-off key leaves the service's own key in use.
 */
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
        /// <summary>
        /// A key container written as CreateKeyContainer writes it, of a key whose private
        /// exponent is a byte shorter than its modulus, under the password "0a1b2c".
        /// </summary>
        private const string ShortKeyContainer =
            "MIACAQMwgAYJKoZIhvcNAQcBoIAEggjzMIAwgAYJKoZIhvcNAQcBoIAEggVRMIIFTTCCBUkGCyqGSIb3DQEMCgECoIIE8jCC" +
            "BO4wKAYKKoZIhvcNAQwBAzAaBBTQnqNqekY9w9UNqy1ia94FVh3BkwICBAAEggTAZO5IYo/DMEARLU/LQIyhvmlYUmx6SGx6" +
            "U5aDw8VSQvXjatvrjBbnTTcytfTR/QSQOYll3gXbrcAwnK+lWzYF3fQKiZX/zU8uQkzWozvQRHHuTHAbcwUpb7T3nYFjpt2p" +
            "6BPN8eJr1zLwDjKAb1b+oicSmvSLtMq/fZYyBMGHmEMit806d9v+RthvF6JDguGllfdA3cKd3z/AjTw4LcLmWWtIAk+ge/B3" +
            "xKj/ipZR7Ho0Mkp145CQGHmNSMTTnVC1GEz/JsZBQZQZUeyjrca7GdPOALZywGg5CWdNmqlznXkx6bPQPuF0m840tv31yTx3" +
            "x23l2A3SVDxCoV/oHBK4Rn1SF3Wa/wDjpO1MipHelHeAHcIkvjSSq7IV83T3rAzjvSraG0/cQ0vZIAM1VJ5RxweaxKwHuzxc" +
            "qC0Rqo/TUcDraVTEkSZRI2/cRhMAZcD92wb1JOVKG+3xUhwx+sjzTu2hqTM1sAwOmdJOwxVJDy7IGpAkrUMd9XoGYBX5lVnO" +
            "6qbF2TkmIVoemdvzvOHB0x0Odo/gPraykppo0vOj3yQruA8H5DzwJHfb2HXOBDXpzxfBKtngJUd5tbzlNzVNfh3swi+8Y22E" +
            "lS1Fl8cOrQQ4VfSgeWomXK9JURsC+Omo/NasafEgREmdQXVAzKR2KWBnGv9TQxgDe/i598TjhlMoYyx/YHE//3MsOjSNpp2b" +
            "SUOMiSHAl1d3j+oIZ+beKPxARxurHF5IcAy5zW9LFwnViqvhQ6bYm4CLTl0m80eUiif6iwPzu8mhQ8NpMBK+ReAjPVMpN0yW" +
            "83IeOJ77wesUAbVTHaZG1vJt7CilB0Bw5WAIRZGO20ueptNui4JVo07u0bwV43ORV2lchvh4e9K3SXsoBPRVvpILwwrcmFJO" +
            "hL1cW1eDeb+jDhFbAKrZtrTDjdJZhF4h8rE/DpMR2k9/7p/FbJ8lNWdWkrUgbTdebhjal39pZeaIfiIaA7+wK0fmSm1x1rsI" +
            "VQlgEGCXNKEezdNJaJ/bVWs7sXsuspDFQTCBZK0WF5gISIcaSxNgGKtyaV2Koe7F8mUt4CC9DaID3svqzqevavdReYP3gf7R" +
            "ZRIRzLsVL0yHQMZE04uyqo6U/1I/arMcstIj48W5mfQySB/BXjcRFQSfFwp96hfBkYGjNibXN8qCprjFdmouZvttEjtZ0uSS" +
            "F04xKkMgHgv+JFg6dkIVOGbwAv7xDfJpAgT8O4NeVPII2FTWeJm5/jQ5P1I0dzpeluwVMYP6iIXAj8JmS4uKaBDhlNqrUrg0" +
            "ujYNIzFC8TIkSMmWVD97TwTADGghViQX4BPhiHIEoaNsH++6++X8/AhvsfGm+dkphCgxEfd57r5dI/I/MLyLH43TLuxcXF7X" +
            "YzRAL5fOXF76+UVy/GpID9YiYVUhChjVIUgCrkHo7Nai5aE97mAsjYaeLPdntL3ShghsyQK5yezZ7KDReegmpA0c5VyBWKh2" +
            "XOOe7T0VinHcHz2MeT4AmMW/08aJWPKyA0ZwHr2FaAbGzJ0p0uGdqXixHNyjQ+0E60wsjNQkWxRxnjxY9LW4etuGxDNaCGWj" +
            "iq07/gAzWcHpKXheKzcCMWCoQd7Kh3rlJJjIe9ErxwleivEhwVTtvTFEMB0GCSqGSIb3DQEJFDEQHg4AYgByAGEAdgBhAHoA" +
            "YTAjBgkqhkiG9w0BCRUxFgQUUh4fRYdlbsKOFaI7BFM/yErEcg4AAAAAMIAGCSqGSIb3DQEHBqCAMIACAQAwgAYJKoZIhvcN" +
            "AQcBMCgGCiqGSIb3DQEMAQYwGgQUg2J4z0T3qTz8WPh9a1I3ObumjIMCAgQAgIIDMO17NvF787bQRCcDWXe9w85wie+N8Jw8" +
            "Lc0Qkoebq0c4GBdsHGXuWx6ckvdmL96OSrbSWZMSB6UMHxx2OzGxQlrF41JP4f5cqoHbmFMNABsjv2YV0KCcLJxayN3WOAan" +
            "5WptwhA4vmDNcZhcj4BqeCpEqN7c4rYNO2WsrtsJV6B+yZgoWKP1yIPqr16gkuZ39OYGItCFOW5wlKelmTq7XM6WLwMMeU1T" +
            "+oKocjLd+CFX6+ldZpKCq/hxHQqi8GoRRVOsNXH/I/snlRhq+Hdny2u1IyLNpmEnkMEzrn+mWIJsjeaLUk1RmxBYOMn4SCig" +
            "zsLxxmVRrFemRNBMNM+qY0MqvF7B3pc1V97tjZh6Nif7DA8L1ZgKbqQgVjt3ofasBLL0YvoZPbRwKZEyh4M2aymEI7/C1RMO" +
            "2DLLDzP3sjpnkdA34H+XxNbtZxB+pX3Ssbg2t/UKDoy3YeMhg5tGQv6n4fSfTZ7710nKfhN03Kup07FaxqmqHi3GUL2dMp8T" +
            "B/z87Srr1ZxzkAtRy3XMrPJzLWZYFHArJKkuUoqYkHRAgHjQ2cHEdrG125OIvhMw8swAVNCAlZJYYB2gxwLm8ycVY/fKooeW" +
            "1VoWZQcp/wTHY3u7WIBewWObLTfCTOsft0vVacd1YMaReZEb++2Mtu1/oq2iuX/cEjGAU2y2vsBCdoEWHRaaBdA/7qN41Lf8" +
            "BltPlOSIq6F1Lq5ecRNrGfpKp6Dj6eYn9PppjW1s+bcIcRrBmDjMYJbiMPD2fSlYb3DyKJP8Ez+ANN961MR8ZwCcyHiOMYXy" +
            "b0bPLknjUKzYDLIfTgwO4x3MmfHG+9bp1FYUQ6goTyRM2cN5UQfCZlTdu1eU2fet9F8Kt72eyyi+EofSjl4nRZ+sSSeNiTzw" +
            "bD9GtKqXZ4R/QlY4us7qho7gwsgHmw/eoLcwWTKbD9ISDCoLOgXNkrNTVarI1ZG6UdpzwF51rH1rE/O7oETo1e3JLD1eWpXI" +
            "gGvFWDOJETmQBrlAwCiwLeXTeY4n5KrRuTXsn2ZpUyWLBxYMq4YsCeZJ5blpPcieS/onyknu268KK/kwlXNLRbpJtjYhPNiM" +
            "9gAAAAAAAAAAAAAAAAAAMD0wITAJBgUrDgMCGgUABBSSfMZMWienUbhsV1YiD72pKopaRQQU7Z7cHDBiKRT1WAxsByMvAQTs" +
            "9OMCAgQAAAA=";

        [Fact]
        public void NewKeyContainerOpensEncryptsDecryptsAndReexportsUnderANewPassword()
        {
            // Both containers are protected by "0a1b2c", the password the helper hardcodes.
            // Because they share one check path, the short-exponent key must pass exactly the same
            // round trip as a newly generated one.
            foreach (var pkcs12 in new[] { RSACryptoService.CreateKeyContainer("CN=alice", "0a1b2c"), Convert.FromBase64String(ShortKeyContainer) })
            {
                OpensEncryptsDecryptsAndReexports(pkcs12);
            }
        }

        [Fact]
        public void APassphraseServiceKeepsItsOwnKeyAfterEncryptingAStorePathWithANewKey()
        {
            // The service's own key comes from the passphrase, and EncryptToBase64 below uses that
            // key.
            var service = RijndaelSymmetric.CreatePassphraseSymmetricService(SecurityExtensions.ToSecureString("secret pw"));
            string own = service.EncryptToBase64("own text");
            byte[] userSecret;
            // The one-off key is handed back through userSecret and is not kept by the service, so
            // decrypting the path needs that secret passed in again.
            byte[] path = service.EncryptUTF8TextNewKey("content path", out userSecret);
            Assert.Equal("content path", service.DecryptUTF8(path, userSecret));
            // Decrypting the earlier text after the new-key call shows that the one-off key did
            // not replace the passphrase key.
            Assert.Equal("own text", service.DecryptBase64(own));
        }

        /// <summary>
        /// Needs a container whose password is "0a1b2c". Each step builds on the one before it,
        /// ending with the rewrapped container being the only one that "new password" opens.
        /// </summary>
        private static void OpensEncryptsDecryptsAndReexports(byte[] pkcs12)
        {
            var service = RSACryptoService.CreateFromKeyContainer(pkcs12, "0a1b2c");

            byte[] secret = Encoding.UTF8.GetBytes("store secret");
            // The certificate is read from the same PKCS#12 bytes, so its public key is the
            // partner of the private key that the service opened.
            var certificate = new X509Certificate2(pkcs12, "0a1b2c");
            // A PEM is built by hand from the DER export, with the base64 on one line between the
            // BEGIN and END markers. This is the text form GetAsymmetricService is given here.
            string pem = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.Export(X509ContentType.Cert)) + "\n-----END CERTIFICATE-----";
            // Only the public key from the PEM is used here, so the decryption below proves that
            // the container's private key matches the certificate.
            byte[] encrypted = AsymmetricFactory.GetAsymmetricService(pem).EncryptWithPublicKey(secret);
            Assert.NotEqual(secret, encrypted);
            Assert.Equal(secret, service.DecryptWithPrivateKey(encrypted));

            // Re-exporting takes the key from the opened service, not from the original bytes,
            // under a password given as a SecureString.
            byte[] rewrapped = service.GeneratePkcs12FromRawData(SecurityExtensions.ToSecureString("new password"));
            var reopened = RSACryptoService.CreateFromKeyContainer(rewrapped, "new password");
            // The ciphertext made before re-export still decrypts, so the rewrapped container
            // holds the same key material.
            Assert.Equal(secret, reopened.DecryptWithPrivateKey(encrypted));

            byte[] hash = SHA1.Create().ComputeHash(secret);
            // Sign is given the SHA1 hash, not the data. The certificate's key verifies it against
            // the SHA1 OID, showing that the reopened key signs as the original.
            byte[] signature = reopened.Sign(hash);
            Assert.True(((RSACryptoServiceProvider)certificate.PublicKey.Key).VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature));

            Assert.ThrowsAny<CryptographicException>(() => RSACryptoService.CreateFromKeyContainer(pkcs12, "wrong"));
            // The old password fails on the rewrapped container, so the re-export really changed
            // the protection. ThrowsAny also accepts subclasses of CryptographicException.
            Assert.ThrowsAny<CryptographicException>(() => RSACryptoService.CreateFromKeyContainer(rewrapped, "0a1b2c"));
        }
    }
}

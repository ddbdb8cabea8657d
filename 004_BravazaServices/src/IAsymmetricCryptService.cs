namespace Bravaza.Services
{
    /// <summary>
    /// Public-key encryption and signing with one RSA key. Decrypting and signing need the
    /// private key; a service built from a certificate alone can only encrypt.
    /// </summary>
    public interface IAsymmetricCryptService
    {
        byte[] EncryptWithPublicKey(byte[] data);

        byte[] DecryptWithPrivateKey(byte[] encryptedData);

        byte[] Sign(byte[] sha1Hash);
    }
}

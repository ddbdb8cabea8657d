using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Bravaza.Services
{
    /// <summary>
    /// Helpers for secure strings, and for secrets kept on disk. The stored secrets are protected
    /// with DPAPI for the current Windows user, with the application IV as entropy, so they can
    /// only be read back by the same user on the same machine.
    /// </summary>
    public static class SecurityExtensions
    {
        public static bool IsNullOrEmpty(this SecureString secure)
        {
            return secure == null || secure.Length == 0;
        }

        /// <summary>
        /// Returns the plain text of a secure string, or null for null.
        /// </summary>
        public static string Unwrap(this SecureString secure)
        {
            if (secure == null)
            {
                return null;
            }
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Returns the UTF-8 bytes of a secure string's text.
        /// </summary>
        public static byte[] GetBytes(this SecureString secure)
        {
            return Encoding.UTF8.GetBytes(secure.Unwrap() ?? string.Empty);
        }

        public static SecureString ToSecureString(this string text)
        {
            var secure = new SecureString();
            foreach (char c in text ?? string.Empty)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        /// <summary>
        /// Protects the text and returns the protected bytes.
        /// </summary>
        public static byte[] Encrypt(string text)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(text), RijndaelSymmetric.ApplicationIVString, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// Protects the secure string's text and returns the protected bytes as Base64 text.
        /// </summary>
        public static string Encrypt(SecureString secure)
        {
            return Convert.ToBase64String(Encrypt(secure.Unwrap()));
        }

        /// <summary>
        /// Reads back the text protected by Encrypt, given as Base64 text.
        /// </summary>
        public static string Decrypt(string base64)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(base64), RijndaelSymmetric.ApplicationIVString, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Reads back the text protected by Encrypt, given as Base64 text, as a secure string.
        /// When writable is false the secure string is made read-only.
        /// </summary>
        public static SecureString DecryptSecure(string base64, bool writable)
        {
            var secure = new SecureString();
            foreach (char c in Decrypt(base64))
            {
                secure.AppendChar(c);
            }
            if (!writable)
            {
                secure.MakeReadOnly();
            }
            return secure;
        }
    }
}

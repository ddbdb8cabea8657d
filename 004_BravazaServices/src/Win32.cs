using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Bravaza.Services
{
    /// <summary>
    /// Windows CryptoAPI imports for creating self-signed certificates.
    /// </summary>
    public class Win32
    {
        /// <summary>
        /// Creates the self sign certificate.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        public extern static IntPtr CertCreateSelfSignCertificate(IntPtr hProv, ref Capi.CRYPTOAPI_BLOB pSubjectIssuerBlob, uint dwFlags, ref Capi.CRYPT_KEY_PROV_INFO pKeyProvInfo, IntPtr pSignatureAlgorithm, IntPtr pStartTime, IntPtr pEndTime, IntPtr pExtensions);
        
        /// <summary>
        /// Converts an X.500 string to an encoded certificate name.
        /// </summary>
        /// <param name="dwCertEncodingType">Type of the dw cert encoding.</param>
        /// <param name="pszX500">The PSZ X500.</param>
        /// <param name="dwStrType">Type of the dw STR.</param>
        /// <param name="pvReserved">The pv reserved.</param>
        /// <param name="pbEncoded">The pb encoded.</param>
        /// <param name="pcbEncoded">The PCB encoded.</param>
        /// <param name="ppszError">The PPSZ error.</param>
        [DllImport("crypt32.dll", SetLastError = true)]
        public extern static bool CertStrToName(uint dwCertEncodingType, string pszX500, uint dwStrType, IntPtr pvReserved, [Out][In] byte[] pbEncoded, ref uint pcbEncoded, IntPtr ppszError);

        /// <summary>
        /// Frees the certificate context.
        /// </summary>
        /// <param name="pCertContext">The p cert context.</param>
        [DllImport("crypt32.dll", SetLastError = true)]
        public extern static bool CertFreeCertificateContext(IntPtr pCertContext);
    }    
}

/*
 * Declares managed mirrors of Windows CryptoAPI structures, flag enumerations and native function
 * signatures from crypt32.dll, advapi32.dll and cryptui.dll, with no managed logic of its own. The
 * structs and enums are the argument types of the extern methods. CryptAcquireContext yields a
 * provider handle. CertStrToName encodes a subject name that a CRYPTOAPI_BLOB carries into
 * CertCreateSelfSignCertificate, and the resulting context can be added to a store from
 * CertOpenStore and exported with PFXExportCertStoreEx. Every handle or context obtained this way
 * must be released through its matching call, such as CryptReleaseContext,
 * CertFreeCertificateContext or CertCloseStore, since nothing here wraps them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Bravaza.Common;
using Microsoft.Win32;

// ReSharper disable InconsistentNaming
namespace Bravaza.Services
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Every import sets SetLastError = true, so after a false or zero result the Win32 error code
    /// is read with Marshal.GetLastWin32Error before any other native call can overwrite it.
    /// </summary>
    public class Capi
    {
        #region Structs

        /// <summary>
        /// Sequential layout keeps the native order: a byte count followed by a pointer. The buffer
        /// at pbData must stay allocated and must not move during the native call, so managed bytes
        /// are pinned or copied to unmanaged memory first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Runtime.InteropServices.MarshalAsAttribute.#ctor(System.Runtime.InteropServices.UnmanagedType)", Justification = "Not required for the app running with .NET 4.0.")]
        public struct CRYPTOAPI_BLOB
        {
            /// <summary>
            /// Byte length of the buffer at pbData; for PFXExportCertStoreEx a first call with
            /// pbData zero fills in the size that the second call needs.
            /// </summary>
            public int cbData;
            public IntPtr pbData;
        }

        /// <summary>
        /// Names the key container and provider that hold a certificate's private key, and is
        /// passed by reference to CertCreateSelfSignCertificate; the LPWStr strings are marshalled
        /// as wide copies that are valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Runtime.InteropServices.MarshalAsAttribute.#ctor(System.Runtime.InteropServices.UnmanagedType)", Justification = "Not required for the app running with .NET 4.0.")]
        public struct CRYPT_KEY_PROV_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwszContainerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pwszProvName;
            /// <summary>
            /// Holds a ProviderType value, e.g. PROV_RSA_FULL (1), as a plain uint.
            /// </summary>
            public uint dwProvType;
            /// <summary>
            /// Takes KeyFlags values, e.g. CRYPT_MACHINE_KEYSET (0x20) to look the container up in
            /// the machine key set instead of the user's.
            /// </summary>
            public uint dwFlags;
            /// <summary>
            /// Number of CRYPT_KEY_PROV_PARAM entries laid out one after another at rgProvParam;
            /// zero with rgProvParam IntPtr.Zero passes none.
            /// </summary>
            public int cProvParam;
            public IntPtr rgProvParam;
            /// <summary>
            /// Holds a KeySpecType value, AT_KEYEXCHANGE (1) or AT_SIGNATURE (2), kept as uint to
            /// match the native field.
            /// </summary>
            public uint dwKeySpec;
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Runtime.InteropServices.MarshalAsAttribute.#ctor(System.Runtime.InteropServices.UnmanagedType)", Justification = "Not required for the app running with .NET 4.0.")]
        public struct CRYPT_KEY_PROV_PARAM
        {
            public uint dwParam;
            /// <summary>
            /// Unmanaged buffer of cbData bytes; an array field cannot be marshalled as a pointer.
            /// </summary>
            public IntPtr pbData;
            public uint cbData;
            public uint dwFlags;
        }

        /// <summary>
        /// Mirrors one certificate extension; cbData and pbData stand in for the native inline blob
        /// that holds the encoded extension value, so the layout matches field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Runtime.InteropServices.MarshalAsAttribute.#ctor(System.Runtime.InteropServices.UnmanagedType)", Justification = "Not required for the app running with .NET 4.0.")]
        public struct CERT_EXTENSION
        {
            /// <summary>
            /// The native OID is a narrow (ANSI) string, whatever the struct's CharSet.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pszObjId;
            /// <summary>
            /// UnmanagedType.Bool marshals as a four-byte Win32 BOOL, matching the native field
            /// width rather than a one-byte bool.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool fCritical;
            public Int32 cbData;
            public IntPtr pbData;
        };

        /// <summary>
        /// Passed by pointer as pExtensions; rgExtension must point to cExtension CERT_EXTENSION
        /// structs placed contiguously in unmanaged memory, e.g. two extensions need 2 *
        /// Marshal.SizeOf(typeof(CERT_EXTENSION)) bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CERT_EXTENSIONS
        {
            public Int32 cExtension;
            public IntPtr rgExtension;
        };
        #endregion

        #region Enumerations

        /// <summary>
        /// The two bits combine by OR; X509_ASN_ENCODING | PKCS_7_ASN_ENCODING gives 0x00010001,
        /// covering both certificate and message encoding.
        /// </summary>
        [Flags]
        public enum CertEncodingType : uint
        {
            X509_ASN_ENCODING = 0x00000001,
            PKCS_7_ASN_ENCODING = 0x00010000,
        }

        [Flags]
        public enum ContextFlags : uint
        {
            CRYPT_VERIFYCONTEXT = 0xF0000000, //the user doesn't need a persisted set. This is compatible with the CRYPT_MACHINE_KEYSET flag.
            /// <summary>
            /// With CRYPT_NEWKEYSET, CryptAcquireContext creates the named container; without it,
            /// acquiring a container that does not exist fails.
            /// </summary>
            CRYPT_NEWKEYSET = 0x00000008,
            CRYPT_DELETEKEYSET = 0x00000010,
            CRYPT_MACHINE_KEYSET = 0x00000020,
            CRYPT_SILENT = 0x00000040,
            CRYPT_DEFAULT_CONTAINER_OPTIONAL = 0x00000080,
        }

        [Flags]
        public enum KeyFlags : uint
        {
            CERT_SET_KEY_PROV_HANDLE_PROP_ID = 0x00000001,
            CRYPT_MACHINE_KEYSET = 0x00000020,
            CRYPT_SILENT = 0x00000040,
        }

        public enum KeySpecType : uint
        {
            AT_KEYEXCHANGE = 0x00000001,
            AT_SIGNATURE = 0x00000002,
        }

        public enum ProviderType : uint
        {
            PROV_NONE = 0,
            PROV_RSA_FULL = 0x00000001,
            PROV_RSA_SIG = 0x00000002,
            PROV_DSS = 0x00000003,
            PROV_FORTEZZA = 0x00000004,
            PROV_MS_EXCHANGE = 0x00000005,
            PROV_SSL = 0x00000006,
            PROV_RSA_SCHANNEL = 0x0000000C,
            PROV_DSS_DH = 0x0000000D,
            PROV_EC_ECDSA_SIG = 0x0000000E,
            PROV_EC_ECNRA_SIG = 0x0000000F,
            PROV_EC_ECDSA_FULL = 0x00000010,
            PROV_EC_ECNRA_FULL = 0x00000011,
            PROV_DH_SCHANNEL = 0x00000012,
            PROV_SPYRUS_LYNKS = 0x00000014,
            PROV_RNG = 0x00000015,
            PROV_INTEL_SEC = 0x00000016,
            PROV_REPLACE_OWF = 0x00000017,
            PROV_RSA_AES = 0x00000018,
        }

        /// <summary>
        /// The low values 1 to 4 pick exactly one string format and are not independent bits; the
        /// high flags are ORed on top, e.g. CERT_X500_NAME_STR | CERT_NAME_STR_SEMICOLON_FLAG =
        /// 0x40000003 accepts semicolon-separated names.
        /// </summary>
        [Flags]
        public enum CertNameFlags : uint
        {
            CERT_SIMPLE_NAME_STR = 1,
            CERT_OID_NAME_STR = 2,
            CERT_X500_NAME_STR = 3,
            CERT_XML_NAME_STR = 4,
            CERT_NAME_STR_SEMICOLON_FLAG = 0x40000000,
            CERT_NAME_STR_NO_PLUS_FLAG = 0x20000000,
            CERT_NAME_STR_NO_QUOTING_FLAG = 0x10000000,
            CERT_NAME_STR_CRLF_FLAG = 0x08000000,
            CERT_NAME_STR_COMMA_FLAG = 0x04000000,
            CERT_NAME_STR_REVERSE_FLAG = 0x02000000,
            CERT_NAME_STR_FORWARD_FLAG = 0x01000000,
            CERT_NAME_STR_DISABLE_IE4_UTF8_FLAG = 0x00010000,
            CERT_NAME_STR_ENABLE_T61_UNICODE_FLAG = 0x00020000,
            CERT_NAME_STR_ENABLE_UTF8_UNICODE_FLAG = 0x00040000,
            CERT_NAME_STR_FORCE_UTF8_DIR_STR_FLAG = 0x00080000,
            CERT_NAME_STR_DISABLE_UTF8_DIR_STR_FLAG = 0x00100000,
            CERT_NAME_STR_ENABLE_PUNYCODE_FLAG = 0x00200000,
        }

        /// <summary>
        /// Values 0 to 12 select a single encoding and must not be ORed together; only the bits
        /// from 0x10000000 up are modifiers, e.g. CRYPT_STRING_BASE64 | CRYPT_STRING_NOCRLF =
        /// 0x40000001 yields Base64 with no line breaks.
        /// </summary>
        [Flags]
        public enum CryptStringFlags : uint
        {
            CRYPT_STRING_BASE64HEADER = 0,
            CRYPT_STRING_BASE64 = 1,
            CRYPT_STRING_BINARY = 2,
            CRYPT_STRING_BASE64REQUESTHEADER = 3,
            CRYPT_STRING_HEX = 4,
            CRYPT_STRING_HEXASCII = 5,
            CRYPT_STRING_BASE64_ANY = 6,
            CRYPT_STRING_ANY = 7,
            CRYPT_STRING_HEX_ANY = 8,
            CRYPT_STRING_BASE64X509CRLHEADER = 9,
            CRYPT_STRING_HEXADDR = 10,
            CRYPT_STRING_HEXASCIIADDR = 11,
            CRYPT_STRING_HEXRAW = 12,
            CRYPT_STRING_HASHDATA = 0x10000000,
            CRYPT_STRING_STRICT = 0x20000000,
            CRYPT_STRING_NOCRLF = 0x40000000,
            CRYPT_STRING_NOCR = 0x80000000,
        }

        /// <summary>
        /// Passed where the native API expects a provider name, since it accepts small integers as
        /// predefined provider identifiers; the _A and _W variants decide whether pvPara is a
        /// narrow or wide string, and the unsuffixed names equal the _W values (8 and 10).
        /// </summary>
        public enum CertStoreType : uint
        {
            CERT_STORE_PROV_MSG = 1,
            CERT_STORE_PROV_MEMORY = 2,
            CERT_STORE_PROV_FILE = 3,
            CERT_STORE_PROV_REG = 4,
            CERT_STORE_PROV_PKCS7 = 5,
            CERT_STORE_PROV_SERIALIZED = 6,
            CERT_STORE_PROV_FILENAME_A = 7,
            CERT_STORE_PROV_FILENAME_W = 8,
            CERT_STORE_PROV_FILENAME = 8,
            CERT_STORE_PROV_SYSTEM_A = 9,
            CERT_STORE_PROV_SYSTEM_W = 10,
            CERT_STORE_PROV_SYSTEM = 10,
        }

        public enum CertStoreDisposition : uint
        {
            CERT_STORE_ADD_NEW = 1,
            CERT_STORE_ADD_USE_EXISTING = 2,
            CERT_STORE_ADD_REPLACE_EXISTING = 3,
            CERT_STORE_ADD_ALWAYS = 4,
            CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES = 5,
            CERT_STORE_ADD_NEWER = 6,
            CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES = 7,
        }

        public enum CertPropID : uint
        {
            CERT_KEY_PROV_HANDLE_PROP_ID = 1,
            CERT_KEY_PROV_INFO_PROP_ID = 2,
            CERT_SHA1_HASH_PROP_ID = 3,
            CERT_MD5_HASH_PROP_ID = 4,
            /// <summary>
            /// An alias: requesting CERT_HASH_PROP_ID returns the same SHA-1 hash as value 3.
            /// </summary>
            CERT_HASH_PROP_ID = CERT_SHA1_HASH_PROP_ID,
            CERT_KEY_CONTEXT_PROP_ID = 5,
            CERT_KEY_SPEC_PROP_ID = 6,
            CERT_IE30_RESERVED_PROP_ID = 7,
            CERT_PUBKEY_HASH_RESERVED_PROP_ID = 8,
            CERT_ENHKEY_USAGE_PROP_ID = 9,
            CERT_CTL_USAGE_PROP_ID = CERT_ENHKEY_USAGE_PROP_ID,
            CERT_NEXT_UPDATE_LOCATION_PROP_ID = 10,
            CERT_FRIENDLY_NAME_PROP_ID = 11,
            CERT_PVK_FILE_PROP_ID = 12,
            CERT_DESCRIPTION_PROP_ID = 13,
            CERT_ACCESS_STATE_PROP_ID = 14,
            CERT_SIGNATURE_HASH_PROP_ID = 15,
            CERT_SMART_CARD_DATA_PROP_ID = 16,
            CERT_EFS_PROP_ID = 17,
            CERT_FORTEZZA_DATA_PROP_ID = 18,
            CERT_ARCHIVED_PROP_ID = 19,
            CERT_KEY_IDENTIFIER_PROP_ID = 20,
            CERT_AUTO_ENROLL_PROP_ID = 21,
            CERT_PUBKEY_ALG_PARA_PROP_ID = 22,
            CERT_CROSS_CERT_DIST_POINTS_PROP_ID = 23,
            CERT_ISSUER_PUBLIC_KEY_MD5_HASH_PROP_ID = 24,
            CERT_SUBJECT_PUBLIC_KEY_MD5_HASH_PROP_ID = 25,
            CERT_ENROLLMENT_PROP_ID = 26,
            CERT_DATE_STAMP_PROP_ID = 27,
            CERT_ISSUER_SERIAL_NUMBER_MD5_HASH_PROP_ID = 28,
            CERT_SUBJECT_NAME_MD5_HASH_PROP_ID = 29,
            CERT_EXTENDED_ERROR_INFO_PROP_ID = 30,
            CERT_RENEWAL_PROP_ID = 64,
            CERT_ARCHIVED_KEY_HASH_PROP_ID = 65,
            CERT_AUTO_ENROLL_RETRY_PROP_ID = 66,
            CERT_AIA_URL_RETRIEVED_PROP_ID = 67,
            CERT_REQUEST_ORIGINATOR_PROP_ID = 71,
            CERT_FIRST_RESERVED_PROP_ID = 72,
            CERT_LAST_RESERVED_PROP_ID = 0x00007FFF,
            /// <summary>
            /// IDs from 0x8000 to 0xFFFF are left for application-defined properties, while 72 up
            /// to 0x7FFF are reserved.
            /// </summary>
            CERT_FIRST_USER_PROP_ID = 0x00008000,
            CERT_LAST_USER_PROP_ID = 0x0000FFFF,
        }

        public enum CertAddDisposition : uint
        {
            CERT_STORE_ADD_NEW = 1,
            CERT_STORE_ADD_USE_EXISTING = 2,
            CERT_STORE_ADD_REPLACE_EXISTING = 3,
            CERT_STORE_ADD_ALWAYS = 4,
            CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES = 5,
            CERT_STORE_ADD_NEWER = 6,
            CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES = 7
        }

        /// <summary>
        /// Combined by OR for PFXExportCertStoreEx, e.g. EXPORT_PRIVATE_KEYS |
        /// REPORT_NOT_ABLE_TO_EXPORT_PRIVATE_KEY = 6 exports keys and makes the call fail when a
        /// key cannot be exported, instead of leaving it out.
        /// </summary>
        [Flags]
        public enum PfxExportFlags : uint
        {
            REPORT_NO_PRIVATE_KEY               = 1,
            REPORT_NOT_ABLE_TO_EXPORT_PRIVATE_KEY = 2,
            EXPORT_PRIVATE_KEYS                 = 4,
            PKCS12_INCLUDE_EXTENDED_PROPERTIES  = 0x10,
        }
        #endregion

        #region Functions
        #region Cryptography API Functions which we import
        /// <summary>
        /// Shows a modal certificate picker over the store and returns the chosen context, or
        /// IntPtr.Zero when the user cancels; a non-zero result must be released with
        /// CertFreeCertificateContext. A dwDontUseColumn of zero hides no columns.
        /// </summary>
        [DllImport("cryptui.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CryptUIDlgSelectCertificateFromStore(
               IntPtr hCertStore,
               IntPtr hwnd,
               [MarshalAs(UnmanagedType.LPWStr)] string pwszTitle,
               [MarshalAs(UnmanagedType.LPWStr)] string pwszDisplayString,
               uint dwDontUseColumn,
               uint dwFlags,
               IntPtr pvReserved);

        /// <summary>
        /// SizeParamIndex = 3 ties the array length to pcbData; call first with a null array to
        /// receive the size, allocate that many bytes, then call again to fill them.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertGetCertificateContextProperty(
              IntPtr pCertCtx,
              CertPropID dwPropID,
              [In, Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Byte[] pbData,
              ref UInt32 pcbData);

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertFreeCertificateContext(
                IntPtr pCertContext);

        /// <summary>
        /// pcchString counts characters, not bytes; a call with a null StringBuilder returns the
        /// required length, and the builder's capacity must then be at least that value.
        /// </summary>
        [DllImport("Crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptBinaryToString(
                [In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pbBinary,
                uint cbBinary,
                CryptStringFlags dwFlags,
                StringBuilder pszString,
                ref UInt32 pcchString);

        /// <summary>
        /// CharSet.Ansi makes the StringBuilder a narrow buffer, so pcbProvName is a byte count
        /// including the terminator; size it with a first call that passes a null builder.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptGetDefaultProvider(
            UInt32 dwProvType,
            IntPtr pdwReserved,
            UInt32 dwFlags,
            StringBuilder pszProvName,
            ref UInt32 pcbProvName);

        /// <summary>
        /// Enumerates providers by index from 0 and returns false once dwIndex passes the last one,
        /// with ERROR_NO_MORE_ITEMS as the last error; pdwProvType receives each provider's type.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptEnumProviders(
          UInt32 dwIndex,
          IntPtr pdwReserved,
          UInt32 dwFlags,
          ref UInt32 pdwProvType,
          StringBuilder pszProvName,
          ref UInt32 pcbProvName);

        /// <summary>
        /// On success hProv holds a handle that must be freed with CryptReleaseContext; a null
        /// pszContainer with CRYPT_VERIFYCONTEXT gives a temporary handle with no persisted keys.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptAcquireContext(
           ref IntPtr hProv,
           string pszContainer,
           string pszProvider,
           ProviderType dwProvType,
           ContextFlags dwFlags);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptReleaseContext(
            IntPtr hProv,
            UInt32 dwFlags);

        /// <summary>
        /// Gets the existing key pair of the given spec from an acquired container; the handle in
        /// phUserKey is freed with CryptDestroyKey, separately from releasing the provider.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptGetUserKey(
            IntPtr hProv,
            KeySpecType dwKeySpec,
            ref IntPtr phUserKey);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptDestroyKey(
            IntPtr hKey);

        /// <summary>
        /// Returns a new certificate context, or IntPtr.Zero on failure, which must be freed with
        /// CertFreeCertificateContext. The subject blob holds the name encoded by CertStrToName,
        /// and zero time pointers leave the validity range to the native defaults.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern IntPtr CertCreateSelfSignCertificate(
          IntPtr hProv,
          ref CRYPTOAPI_BLOB pSubjectIssuerBlob,
          UInt32 dwFlags,
          ref CRYPT_KEY_PROV_INFO pKeyProvInfo,
          IntPtr pSignatureAlgorithm,
          IntPtr pStartTime,
          IntPtr pEndTime,
          IntPtr pExtensions);

        /// <summary>
        /// With pbEncoded null the call only writes the needed size into pcbEncoded, and a second
        /// call writes the encoded name; the call fails when pszX500 does not parse under
        /// dwStrType.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertStrToName(
          CertEncodingType dwCertEncodingType,
          [MarshalAs(UnmanagedType.LPTStr)] string pszX500,
          CertNameFlags dwStrType,
          IntPtr pvReserved,
          byte[] pbEncoded,
          ref int pcbEncoded,
          IntPtr ppszError);

        //
        // PFXExportCertStoreEx(HCERTSTORE, CRYPT_DATA_BLOB*, LPCWSTR, void*, 0x00000004)
        //
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PFXExportCertStoreEx(
          IntPtr hStore, ref CRYPTOAPI_BLOB pPFX,
          string szPassword,
          IntPtr pvReserved,
          PfxExportFlags dwFlags);

        /// <summary>
        /// Returns the store handle, or IntPtr.Zero on failure; with CERT_STORE_PROV_MEMORY,
        /// hCryptProv and pvPara can be IntPtr.Zero, which gives an empty store that lasts until
        /// CertCloseStore.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CertOpenStore(
          CertStoreType lpszStoreProvider,
          CertEncodingType dwMsgAndCertEncodingType,
          IntPtr hCryptProv,
          uint dwFlags,
          IntPtr pvPara
        );

        /// <summary>
        /// A dwFlags of zero closes the store even while contexts taken from it are still
        /// referenced; those contexts stay valid until each is freed.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertCloseStore(
          IntPtr hCertStore,
          uint dwFlags
        );

        /// <summary>
        /// The store keeps its own copy of the context, so the caller still frees the original;
        /// ppStoreContext IntPtr.Zero asks for no pointer to that copy. CERT_STORE_ADD_NEW (1)
        /// fails if a matching certificate is already present.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CertAddCertificateContextToStore(
            IntPtr hCertStore,
            IntPtr pCertContext,
            CertAddDisposition dwAddDisposition,
            IntPtr ppStoreContext
        );
        #endregion
        #endregion
    }
}

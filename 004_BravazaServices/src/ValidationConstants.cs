/*
 * Holds fixed length bounds that validation rules read, such as 5 to 50 characters for email
 * addresses and 32 characters for hex codes.
 */
namespace Bravaza.Services
{
    public static class ValidationConstants {
        public static int PasswordLength
        {
            get { return 8; }
        }

        public static int PasswordMaxLength
        {
            get { return 999; }
        }

        public static int AuthorizationCodeMaxLength
        {
            get { return 32; }
        }
        public static int AuthorizationCodeMinLength
        {
            get { return 32; }
        }

        public static int EmailMaxLength
        {
            get { return 50; }
        }

        public static int EmailMinLength
        {
            get { return 5; }
        }

        /// <summary>
        /// The GUID rule uses this as both MinLength and MaxLength, so a value must trim to exactly
        /// 32 characters.
        /// </summary>
        public static int GuidLength {
            get { return 32;}
        }
    }

}

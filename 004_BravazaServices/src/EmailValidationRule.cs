/*
 * Adds an address parse to the length check of StringValidationRule. The base rule runs first with
 * the email bounds from ValidationConstants, and only a value that passes it and is non-empty is
 * then parsed by MailAddress.
 */
using System.Net.Mail;
using System;
using System.Windows.Controls;
using System.Globalization;
using Bravaza.Services.Properties;

namespace Bravaza.Services
{
    /// <summary>
    /// Validation for email addresses.
    /// </summary>
    public class EmailValidationRule : StringValidationRule
    {
        public override int MinLength
        {
            get { return ValidationConstants.EmailMinLength; }
        }

        public override int MaxLength
        {
            get { return ValidationConstants.EmailMaxLength; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Resources.Culture = cultureInfo;
            var result = base.Validate(value, cultureInfo);

            // An optional empty value passes the base rule and skips the parse here, so it stays
            // valid.
            if (result == ValidationResult.ValidResult && !String.IsNullOrEmpty(value as string)) {
                try {
                    // The constructed object is discarded; only whether MailAddress throws
                    // matters, and both caught exception types give the same invalid-email
                    // message.
                    new MailAddress(value.ToString());
                }
                catch(ArgumentException) {
                    result = new ValidationResult(false, Resources.InvalidEmail);
                    
                }
                catch (FormatException) {
                    result = new ValidationResult(false, Resources.InvalidEmail);
                }
            }


            return result;
        }
    }
}

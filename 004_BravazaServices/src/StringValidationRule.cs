/*
 * Serves as the base rule for text fields. It checks presence first, then the upper and lower
 * bounds on the trimmed length, and returns ValidResult on success. Derived rules override
 * IsRequired, MinLength and MaxLength to set their bounds and compare against ValidResult before
 * running their own checks.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using Bravaza.Services.Properties;

namespace Bravaza.Services
{
    /// <summary>
    /// Common validation inside huge sized string (fields). 
    /// Implements the main validation with max and min length and 
    /// a required field of textual data.
    /// </summary>
    public class StringValidationRule : ValidationRule
    {
        /// <summary>
        /// All three default to false or zero, so with the defaults only text that trims to nothing
        /// passes the length checks.
        /// </summary>
        public virtual bool IsRequired { get; set; }
        public virtual int MinLength { get; set; }
        public virtual int MaxLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Resources.Culture = cultureInfo;

            string valueToCheck = value as string;

            if (IsRequired && String.IsNullOrEmpty(valueToCheck))
            {
                return new ValidationResult(false, Resources.RequiredField);
            } else if (!IsRequired && String.IsNullOrEmpty(valueToCheck)) {
                return ValidationResult.ValidResult;
            }


            // Lengths are measured after trimming, so "  abcd " counts as 4. A whitespace-only
            // value passes the empty check above and measures 0, which fails any MinLength above
            // zero.
            if (valueToCheck.Trim().Length > MaxLength)
            {

                return new ValidationResult(false, String.Format(cultureInfo, Resources.FieldNoLongerThan, MaxLength));

            }

            if (valueToCheck.Trim().Length < MinLength)
            {

               return new ValidationResult(false, String.Format(cultureInfo, Resources.FieldMustBeXChars, MinLength));

            }

            return ValidationResult.ValidResult;
        }
    }
}

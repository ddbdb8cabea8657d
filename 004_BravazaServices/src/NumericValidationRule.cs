/*
 * Accepts a value if it is empty on an optional field, or if its text parses as a 64-bit integer.
 */
using System;
using System.Windows.Controls;
using Bravaza.Services.Properties;

namespace Bravaza.Services {
    /// <summary>
    /// Validation for integers.
    /// </summary>
    public class NumericValidationRule : ValidationRule {
        /// <summary>
        /// Indicates if the field is required.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Validates a field.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            Resources.Culture = cultureInfo;

            string valueToCheck = value as string;

            // A required field that is null, empty or not a string fails before any parsing.
            if (IsRequired && String.IsNullOrEmpty(valueToCheck)) {
                return new ValidationResult(false, Resources.RequiredField);
            } else if (!String.IsNullOrEmpty(valueToCheck)) {
                var numValue = value.ToString();

                long retNum;

                // long.TryParse uses the current culture, not cultureInfo; "12" and "-7" pass,
                // while "1.5" or a number beyond the long range fail as non-numeric.
                return !long.TryParse(numValue, out retNum) ? new ValidationResult(false, Resources.MustBeNumeric) : ValidationResult.ValidResult;
            }

            // An empty value on an optional field is valid.
            return ValidationResult.ValidResult;
        }
    }
}

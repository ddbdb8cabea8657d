using System;
using System.Windows.Controls;
using System.Globalization;
using System.Text.RegularExpressions;
using Bravaza.Services.Properties;

namespace Bravaza.Services
{
    /// <summary>
    /// Whether an authorization code is formatted correctly, i.e. it is a hex string.
    /// </summary>
    public class GuidValidationRule : StringValidationRule
    {
        #region required stuff
        /// <summary>
        /// The pattern is not anchored, so it matches any run of 32 hex characters inside the
        /// input. The exact length comes from MinLength and MaxLength.
        /// </summary>
        private readonly Regex _hexExpression = new Regex("[0-9a-f]{32}");

        /// <summary>
        /// Always required, so null or empty input fails with RequiredField before the pattern is
        /// tried.
        /// </summary>
        public override bool IsRequired
        {
            get { return true; }
        }

        /// <summary>
        /// Min and max are both GuidLength (32), so the trimmed value must be exactly 32 characters
        /// long.
        /// </summary>
        public override int MinLength
        {
            get { return ValidationConstants.GuidLength; }
        }

        public override int MaxLength
        {
            get { return ValidationConstants.GuidLength; }
        }
        #endregion

        /// <summary>
        /// Rule for validation
        /// </summary>
        /// <param name="value">String to check</param>
        /// <param name="cultureInfo">Current culture info</param>
        /// <returns>a unit read for the client</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            Resources.Culture = cultureInfo;
            base.Validate(value, cultureInfo);

            // A non-string value arrives here as null and fails the required check in the string
            // overload.
            return Validate(value as string, cultureInfo);
        }

        /// <summary>
        /// Checks if the proposed authorization code is formally right and consistence, i.e. an hex string with the given
        /// string length.
        /// </summary>
        /// <param name="guid">authorization code to be verified</param>
        /// <param name="cultureInfo">culture information</param>
        /// <returns>validation result if valid</returns>
        public virtual ValidationResult Validate(string guid, CultureInfo cultureInfo)
        {
            Resources.Culture = cultureInfo;
            // The required check passing guarantees guid is non-null below.
            ValidationResult result = base.Validate(guid, cultureInfo);

            if (result == ValidationResult.ValidResult)
            {
                // Lowercasing first lets uppercase digits match, so "ABCDEF…" is checked as
                // "abcdef…".
                if (!_hexExpression.IsMatch(guid.ToLowerInvariant()))
                {
                    result = new ValidationResult(false, Resources.ValidationGuidRegExp);
                }
                else if (_hexExpression.IsMatch(guid.ToLowerInvariant()))
                {
                    result = new ValidationResult(true, null);
                }
                else
                {
                    result = new ValidationResult(false, "Should not happen!");
                }
            }

            return result;
        }
    }
}

/*
 * Checks a bound value as a directory path. A value that is not a string, or is empty, fails with
 * the empty-path message. A path that Directory.Exists does not find fails with its own message,
 * and an existing directory passes with a localized message.
 */
using System;
using System.Windows.Controls;
using System.IO;
using Bravaza.Services.Properties;

namespace Bravaza.Services
{
    /// <summary>
    /// Validates if a directory exists.
    /// </summary>
    public class DirectoryValidationRule : ValidationRule
    {

        /// <summary>
        /// Validates the rule.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Setting the resource culture first makes each message below come out in the
            // binding's culture; the setting is static and stays in effect after the call.
            Resources.Culture = cultureInfo;
            ValidationResult retVal;

            // A non-string value becomes null here and is reported as an empty path.
            var valueToCheck = value as string;

            if (String.IsNullOrEmpty(valueToCheck))
            {
                retVal = new ValidationResult(false, Resources.EmptyPath);
            }
            else if (!Directory.Exists(valueToCheck))
            {

                retVal = new ValidationResult(false, Resources.NonexistingDirectory);

            }
            else
            {
                retVal = new ValidationResult(true, Resources.ValidDirectory);
            }


            return retVal;

        }
    }

}

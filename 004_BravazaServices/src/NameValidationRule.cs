using System.Windows.Controls;
using Bravaza.Services.Properties;

namespace Bravaza.Services
{
    /// <summary>
    /// Validates if a name is already in use or not.
    /// </summary>
    public class NameValidationRule : StringValidationRule
    {
        /// <summary>
        /// Validates the Rule
        /// </summary>

        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            Resources.Culture = cultureInfo;

            ValidationResult result = base.Validate(value, cultureInfo);

            // The availability check runs only after the string rules pass. An empty value on a
            // non-required rule also gets here.
            if (result.IsValid)
            {
                result = !NameIsAvailable((string)value) ? new ValidationResult(false, Resources.NameInUse) : ValidationResult.ValidResult;
            }

            return result;
        }

        /// <summary>
        /// Checks if a certain username is still available.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected virtual bool NameIsAvailable(string name)
        {
            return true;
        }
    }
}

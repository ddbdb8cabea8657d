using System;

namespace Bravaza.Services
{
    /// <summary>
    /// General validation exception.
    /// </summary>
    [Serializable]
    public class ValidationException : ApplicationException
    {
        /// <summary>
        /// Constructor with message as string.
        /// </summary>
        /// <param name="errorMessage"></param>
        public ValidationException(string errorMessage) : base(errorMessage)
        {
        }
    }
}

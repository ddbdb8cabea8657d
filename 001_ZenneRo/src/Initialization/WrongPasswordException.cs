using System;

namespace ZenneRo.Initialization
{
    /// <summary>
    /// Exception indicating the user's password is incorrect during the login attempt.
    /// </summary>
    public class WrongPasswordException : Exception
    {
        #region Constructors

        /// <summary>
        /// Carries no message or inner exception; the type alone signals the failed login.
        /// </summary>
        public WrongPasswordException()
        {
            
        }

        #endregion
    }
}

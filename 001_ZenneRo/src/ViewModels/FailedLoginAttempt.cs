using System;
using System.Windows.Controls;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// As a struct, a default instance has null strings, false, and the zero value of
    /// FocusSuggestion.
    /// </summary>
    struct FailedLoginAttempt
    {
        /// <summary>
        /// The Error Message to display to the User
        /// </summary>
        internal String ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// The Message Box Title to display to the User
        /// </summary>
        internal String MessageBoxTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Whether to show the Error Message in a Message box or inline on screen
        /// </summary>
        internal bool ShowErrorInMessageBox
        {
            get;
            set;
        }

        /// <summary>
        /// Enum to signal whether to focus on the Username TextBox, Password Password or None
        /// </summary>
        internal FocusSuggestion FocusElement
        {
            get;
            set;
        }

        /// <summary>
        /// Converts the Focus Suggestion Enum into a String to use to find and focus on the UI Element
        /// </summary>
        internal String FocusElementName
        {
            get
            {
                // The returned names must match the control names in the login view. None falls
                // back to the username box.
                switch (FocusElement)
                {
                    case FocusSuggestion.UsernameTextBox:
                        return "TbUsername";
                    
                    case FocusSuggestion.PasswordTextBox:
                        return "TbPassword";
                    
                    case FocusSuggestion.None:
                        return "TbUsername";
                    
                    default:
                        // An unmatched enum value returns the text "null", not a null reference.
                        return "null";
                }
            }
        }
    }
}

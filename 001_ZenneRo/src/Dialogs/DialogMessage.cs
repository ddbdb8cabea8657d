/*
 * Holds one queued message box for BrowserForm: text, title, buttons, icon, an optional check key,
 * whether it should stop progress, and a callback for the result.
 */
using System.Windows.Forms;

namespace ZenneRo.Dialogs
{
    internal class DialogMessage
    {
        public DialogMessage(
            string message,
            string title,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.Asterisk,
            string messageKey = null,
            bool stopProgress = false)
        {
            MessageText = message;
            Title = title;
            Buttons = buttons;
            Icon = icon;
            MessageKey = messageKey;
            StopProgress = stopProgress;
        }

        internal string MessageText { get; private set; }

        internal string Title { get; private set; }

        internal MessageBoxButtons Buttons { get; private set; }

        internal MessageBoxIcon Icon { get; private set; }

        /// <summary>
        /// When set, BrowserForm shows the box through NativeMessageBox.ShowMessageBoxCheck with
        /// this key instead of a plain MessageBox.
        /// </summary>
        internal string MessageKey { get; private set; }

        internal bool StopProgress { get; private set; }

        internal DialogResponseHandler ResponseHandler { get; set; }
    }
}

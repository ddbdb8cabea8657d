using ZenneRo.Helpers;

namespace ZenneRo.UserControls
{
    public enum InlineMessageType
    {
        /// <summary>
        /// Implicit values rise with severity, from None = 0 to Critical = 4.
        /// </summary>
        None,
        Information,
        Warning,
        Error,
        /// <summary>
        /// Indicates the most severe level of error. Things cannot progress.
        /// </summary>
        Critical
    }
}

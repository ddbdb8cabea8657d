using System.ComponentModel;
using System.Windows;

namespace ZenneRo.UserControls
{
    /// <summary>
    /// A message shown inline on a wizard page through InlineMessageUc. Every setter notifies, as
    /// the pages change one shared instance in place.
    /// </summary>
    public class InlineMessage : INotifyPropertyChanged
    {
        private string _message;
        private InlineMessageType _messageType;
        private string _tooltipMessage;
        private bool _fadeOutMessage;
        private string _actionLinkName;
        private string _messageEnd;
        private ActionLinkType _actionLink;
        private object _link;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            get { return _message; }
            set { _message = value; Notify("Message"); }
        }

        /// <summary>
        /// None hides the message.
        /// </summary>
        public InlineMessageType MessageType
        {
            get { return _messageType; }
            set
            {
                _messageType = value;
                Notify("MessageType");
                Notify("MessageVisibility");
            }
        }

        public string TooltipMessage
        {
            get { return _tooltipMessage; }
            set { _tooltipMessage = value; Notify("TooltipMessage"); }
        }

        public bool FadeOutMessage
        {
            get { return _fadeOutMessage; }
            set { _fadeOutMessage = value; Notify("FadeOutMessage"); }
        }

        /// <summary>
        /// The text of the link shown after Message, followed by MessageEnd.
        /// </summary>
        public string ActionLinkName
        {
            get { return _actionLinkName; }
            set { _actionLinkName = value; Notify("ActionLinkName"); }
        }

        public string MessageEnd
        {
            get { return _messageEnd; }
            set { _messageEnd = value; Notify("MessageEnd"); }
        }

        public ActionLinkType ActionLink
        {
            get { return _actionLink; }
            set { _actionLink = value; Notify("ActionLink"); }
        }

        /// <summary>
        /// The address the link opens; InlineMessageUc opens http and https addresses only.
        /// </summary>
        public object Link
        {
            get { return _link; }
            set { _link = value; Notify("Link"); }
        }

        public Visibility MessageVisibility
        {
            get { return MessageType == InlineMessageType.None ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void Notify(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

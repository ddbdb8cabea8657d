using Bravaza.Model.UserContact;

namespace Bravaza.Model
{
    /// <summary>
    /// Why a password reset with a temporary key failed: the key or the answer to the secret
    /// question, with the attempts left.
    /// </summary>
    public class TemporaryKeyResponse : ITemporaryKeyResponse
    {
        public TemporaryKeyResponse(short attemptsLeft, string failureMessage, int failureKey, FailureSourceType failureSource)
        {
            AttemptsLeft = attemptsLeft;
            ConfirmationFailureMessage = failureMessage;
            ConfirmationFailureKey = failureKey;
            FailureSource = failureSource;
        }

        public short AttemptsLeft { get; private set; }

        public string ConfirmationFailureMessage { get; private set; }

        public int ConfirmationFailureKey { get; private set; }

        public FailureSourceType FailureSource { get; private set; }

        public bool ConfirmationFailed
        {
            get { return FailureSource != FailureSourceType.None; }
        }

        public string LocalizedMessage
        {
            get { return ConfirmationFailureMessage; }
        }
    }
}

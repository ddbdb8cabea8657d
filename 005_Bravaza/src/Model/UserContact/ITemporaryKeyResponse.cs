namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Type of failure that happened.
    /// </summary>
    public enum FailureSourceType
    {
        /// <summary>
        /// None goes with a response whose ConfirmationFailed is false.
        /// </summary>
        None = 0,
        AuthenticationCode = 1,
        AnswerSecretQuestion = 2,
    }

    /// <summary>
    /// Confirmation response after requesting a temporary private key with a short duration.
    /// </summary>
    public interface ITemporaryKeyResponse
    {

        /// <summary>
        /// A short integer, so the count stays within the range of short.
        /// </summary>
        short AttemptsLeft { get; }
        string ConfirmationFailureMessage { get; }
        int ConfirmationFailureKey { get; }

        /// <summary>
        /// Says which check failed: the authentication code or the secret question answer.
        /// </summary>
        FailureSourceType FailureSource { get; }

        bool ConfirmationFailed { get; }
        string LocalizedMessage { get; }
    }

    /// <summary>
    /// Temporary confirmation response received after requesting a temporary 
    /// private key with a short duration.
    /// </summary>
    public interface ITemporaryKeyConfirmation : ITemporaryKeyResponse
    {

        /// <summary>
        /// Only a confirmation carries key material; a bare response carries failure details alone.
        /// </summary>
        string Certificate { get; }
        /// <summary>
        /// Raw bytes of the temporary private key.
        /// </summary>
        byte[] PrivateKey { get; }
    }
}

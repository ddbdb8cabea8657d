namespace Bravaza.Model
{
    /// <summary>
    /// The fields of a user that have a validation rule in User.Rules.
    /// </summary>
    public enum UserRule
    {
        Email,
        FirstName,
        LastName,
        SelectedSecretQuestionLenghtCheck,
        SecretAnswerLenghtCheck
    }
}

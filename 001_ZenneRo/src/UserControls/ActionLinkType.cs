/*
 * Enumerates the kinds of action link, with None as value 0.
 */
namespace ZenneRo.UserControls
{
    public enum ActionLinkType
    {
        None,
        ConfigureAccount,
        WrongPassword,
        External
    }
}

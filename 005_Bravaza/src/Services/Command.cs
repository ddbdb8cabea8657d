namespace Bravaza.Services
{
    /// <summary>
    /// What the shell extension asks the program to do through IWcfService.Execute.
    /// </summary>
    public enum Command
    {
        Share,
        Feedback,
        HelpDesk
    }
}

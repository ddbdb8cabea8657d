namespace ZenneRo.Dialogs
{
    /// <summary>
    /// The texts a HandledExceptionDialog shows.
    /// </summary>
    public class ExceptionDataContext
    {
        public string Title { get; set; }

        public string Heading { get; set; }

        public string DetailedMessage { get; set; }
    }
}

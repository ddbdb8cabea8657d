namespace Bravaza.Services.Analytics
{
    /// <summary>
    /// A named analytics category. Key is the parameter the name is sent under, which depends on
    /// the kind of notification.
    /// </summary>
    public interface IAnalyticsCategory
    {
        string Name { get; }

        string Key { get; set; }
    }
}

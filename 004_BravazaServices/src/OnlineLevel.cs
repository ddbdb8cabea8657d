namespace Bravaza.Services
{
    /// <summary>
    /// How far the program can reach, in rising order: nothing, the local network, the Bravaza
    /// service, everything.
    /// </summary>
    public enum OnlineLevel
    {
        Offline,
        LocalServerConnected,
        BravazaServiceAccessible,
        Online
    }
}

/*
 * Handler signature with a sender and JobStartingEventArgs, as IShareFactory.CreateShareStarting
 * uses.
 */
namespace Bravaza.Model
{
    public delegate void JobStartingEventHandler(object sender, JobStartingEventArgs e);
}

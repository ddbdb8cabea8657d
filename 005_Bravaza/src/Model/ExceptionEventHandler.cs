/*
 * Handler signature with a sender and ExceptionArgs, as IShareFactory.CreateShareError uses.
 */
namespace Bravaza.Model
{
    public delegate void ExceptionEventHandler(object sender, ExceptionArgs args);
}

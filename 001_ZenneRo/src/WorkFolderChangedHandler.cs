
/*
 * Declares the handler signature that carries WorkFolderChangedArgs for work folder changes.
 */
namespace ZenneRo
{
    public delegate void WorkFolderChangedHandler(object sender, WorkFolderChangedArgs args);
}

/*
 * Filesystem watcher contract whose watching is started and stopped explicitly.
 */
namespace Bravaza.Model.Filesystem
{
    public interface IFilesystem
    {
        void StartWatching();
        void StopWatching();
    }
}

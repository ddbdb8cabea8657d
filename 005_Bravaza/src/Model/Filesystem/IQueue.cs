/*
 * Disposable queue of filesystem work items, taking either a ready QueuedItem or an item with its
 * event args, with an insertion event and guid lookup.
 */
using Bravaza.Common;

namespace Bravaza.Model.Filesystem
{
    public delegate void ItemInsertedEventHandler(object sender, ItemInsertedArgs args);

    public interface IQueue: System.IDisposable
    {
        event ItemInsertedEventHandler ItemInserted;
        void Put(QueuedItem item);
        void Put(IFilesystemObject item, System.IO.FileSystemEventArgs args);
        bool HasItem(BravazaGuid guid);
    }
}

/*
 * Event payload that wraps the QueuedItem for ItemInserted handlers; it does not derive from
 * EventArgs.
 */
namespace Bravaza.Model.Filesystem
{
    public class ItemInsertedArgs
    {
        public ItemInsertedArgs(QueuedItem item)
        {
            _item = item;
        }

        private readonly QueuedItem _item;
        public QueuedItem Item
        {
            get { return _item; }
        }
    }
}

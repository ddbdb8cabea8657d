/*
 * Checks that FSQueue passes queued file-system changes to an ItemInserted listener in order, and
 * that FileSystemEventArgsComparer treats a Created and a Changed event on one path as the same
 * change. Change splits a path into its directory and file name, and fixes the other two
 * QueuedItem arguments at null and 0.
 */
using System.Collections.Generic;
using System.IO;
using Bravaza.Model.Filesystem;
using Xunit;

namespace Bravaza.Tests.Model
{
    public class FSQueueTests
    {
        private static QueuedItem Change(WatcherChangeTypes type, string path)
        {
            return new QueuedItem(null, new FileSystemEventArgs(type, Path.GetDirectoryName(path), Path.GetFileName(path)), 0);
        }

        [Fact]
        public void HandsEachQueuedChangeToItsListenerOldestFirst()
        {
            var queue = new FSQueue();
            var first = Change(WatcherChangeTypes.Created, "/work/a.txt");
            var second = Change(WatcherChangeTypes.Deleted, "/work/b.txt");
            queue.Put(first);
            queue.Put(second);

            var handed = new List<QueuedItem>();
            // Two items were already queued before this listener was added.
            queue.ItemInserted += (sender, args) => handed.Add(args.Item);
            var third = Change(WatcherChangeTypes.Changed, "/work/c.txt");
            queue.Put(third);
            queue.Put(Change(WatcherChangeTypes.Changed, "/work/d.txt"));
            queue.Put(Change(WatcherChangeTypes.Changed, "/work/e.txt"));

            // Five puts pass on only three items, starting with the two queued before subscribing.
            // The last two stay queued, as Count shows.
            Assert.Equal(new[] { first, second, third }, handed);
            Assert.Equal(2, queue.Count);
        }

        [Fact]
        public void CreatedAndChangedOfOnePathAreOneChange()
        {
            var comparer = new FileSystemEventArgsComparer();
            var created = Change(WatcherChangeTypes.Created, "/work/a.txt");
            var changed = Change(WatcherChangeTypes.Changed, "/work/a.txt");

            Assert.True(comparer.Equals(created, changed));
            // Equal items must also give equal hash codes, or hashed collections would keep them
            // apart.
            Assert.Equal(comparer.GetHashCode(created), comparer.GetHashCode(changed));
            // A Deleted event on the same path, or a Changed event on another path, is a different
            // change.
            Assert.False(comparer.Equals(created, Change(WatcherChangeTypes.Deleted, "/work/a.txt")));
            Assert.False(comparer.Equals(created, Change(WatcherChangeTypes.Changed, "/work/b.txt")));
        }
    }
}

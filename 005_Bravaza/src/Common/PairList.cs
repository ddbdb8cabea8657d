using System.Collections.Generic;
using System.Linq;

namespace Bravaza.Common
{
    /// <summary>
    /// An ordered list of key and value pairs in which a key may appear more than once. Two lists
    /// are equal when they hold equal pairs in the same order.
    /// </summary>
    public class PairList<TKey, TValue> : List<KeyValuePair<TKey, TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePair<TKey, TValue>(key, value));
        }

        public override bool Equals(object obj)
        {
            var other = obj as PairList<TKey, TValue>;
            return other != null && this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (var pair in this)
            {
                hash = hash * 31 + pair.GetHashCode();
            }
            return hash;
        }

        public override string ToString()
        {
            return string.Join("&", this.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}

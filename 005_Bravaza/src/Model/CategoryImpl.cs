/*
 * Value-type analytics category identified by Name plus an optional Key. Equals accepts any
 * IAnalyticsCategory, compares Name, and treats a null Key as equal only to another null Key.
 */
using Bravaza.Services.Analytics;
using System;

namespace Bravaza.Model
{
    public struct CategoryImpl : IAnalyticsCategory
    {
        public CategoryImpl(string name) : this()
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Key { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as IAnalyticsCategory;
            return !ReferenceEquals(other, null) &&
                   Name.Equals(other.Name) &&
                   string.Equals(Key, other.Key);
        }

        public override int GetHashCode()
        {
            // Adds Key's hash only when Key is set, which keeps equal categories hashing alike
            // under Equals.
            return Name.GetHashCode() + (Key == null ? 0 : Key.GetHashCode());
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

using System;

namespace Bravaza.Common
{
    /// <summary>
    /// Identifies users, stores, items and operations. The string form is 32 lower-case hex digits
    /// with no spaces or dashes, the same form the Bravaza services use, so it can be compared with
    /// the server's strings and used in file names.
    /// </summary>
    [Serializable]
    public class BravazaGuid : IEquatable<BravazaGuid>
    {
        private readonly Guid _value;

        /// <summary>
        /// Creates a new random value.
        /// </summary>
        public BravazaGuid()
        {
            _value = Guid.NewGuid();
        }

        /// <summary>
        /// Parses the string form. Dashes and braces are accepted as Guid.Parse accepts them.
        /// </summary>
        public BravazaGuid(string guid)
        {
            _value = Guid.Parse(guid);
        }

        public bool Equals(BravazaGuid other)
        {
            return other != null && _value.Equals(other._value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BravazaGuid);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value.ToString("N");
        }
    }
}

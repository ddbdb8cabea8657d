using System;

namespace Bravaza.Model
{
    /// <summary>
    /// Thrown by BravazaAppContextFactory when AppContext is read before assignment.
    /// </summary>
    [Serializable]
    public class IllegalStateException : ApplicationException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

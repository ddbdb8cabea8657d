using System;
using System.IO;

namespace Bravaza.Model.Exceptions
{
    /// <summary>
    /// Thrown when an item cannot be written because the folder that should hold it does not
    /// exist yet.
    /// </summary>
    public class MissingParentException : Exception
    {
        public MissingParentException(DirectoryInfo missingParent)
            : base("Missing parent folder: " + missingParent.FullName)
        {
            MissingParent = missingParent;
        }

        public DirectoryInfo MissingParent { get; private set; }
    }
}

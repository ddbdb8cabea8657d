/*
 * Application exception signalling a missing encryption key, with an optional message.
 */
using System;

namespace Bravaza.Model.Exceptions
{
    public class NoEncryptionKeyException : ApplicationException
    {
        public NoEncryptionKeyException()
        {
        }

        public NoEncryptionKeyException(string message)
            : base(message)
        {
        }
    }
}

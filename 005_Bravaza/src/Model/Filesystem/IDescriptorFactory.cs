/*
 * Builds a descriptor from encrypted content, a secret key, its guid links, version and deletion
 * timestamp.
 */
using System;

namespace Bravaza.Model.Filesystem
{
    public interface IDescriptorFactory
    {
        IDescriptor CreateDescriptor(
            string secretKey,
            byte[] encryptedContent,
            string guid, 
            string parentGuid,
            string oldParentGuid, 
            long version,
            DateTime deleteTimeStamp);
    }
}

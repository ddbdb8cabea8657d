using System;
using System.Collections.Generic;
using System.Xml;

namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// IDescriptorFactory.CreateDescriptor takes the guids, version and deletion time alongside
    /// EncryptedContent, so these values are supplied next to the encrypted content, not only
    /// inside it.
    /// </summary>
    public interface IDescriptor
    {
        /// <summary>
        /// EncryptedContent is SharedSecret.EncryptSymmetric of "Content"
        /// </summary>
        byte[] EncryptedContent { get; set; }

        string Name { get; set; }
        string Guid { get; set; }

        string ParentGuid { get; set; }
        string OwnerGuid { get; set; }
        /// <summary>
        /// OldParentGuid is kept beside ParentGuid and passed to the factory on its own.
        /// </summary>
        string OldParentGuid { get; set; }

        DateTime DeletionTime { get; set; }

        /// <summary>
        /// DecryptedKey has no setter, unlike the other descriptor values.
        /// </summary>
        byte[] DecryptedKey { get; }

        /// <summary>
        /// The version of the descriptor
        /// </summary>
        long DescriptorVersion { get; set; }

        /// <summary>
        /// One of DescriptorFactory.TYPE_..., can be FILE or FOLDER
        /// </summary>
        string Type { get; set; }
        DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// Created and modified times each appear as a DateTime and as a string, so both forms
        /// exist on every descriptor.
        /// </summary>
        string CreatedDateTimeString { get; set; }
        DateTime ModifiedDateTime { get; set; }
        string ModifiedDateTimeString { get; set; }
        byte[] Thumbnail { get; set; }

        /// <summary>
        /// Could be used to keep track of file type or the md5sum
        /// </summary>
        Dictionary<string, string> ExtraProperties { get; set; }

        string Path { get; set; }

        /// <summary>
        /// Overwrite this method if the inheriting descriptor needs additional/changed properties for serialization
        /// </summary>
        XmlDocument DescriptorXml { get; }

        /// <summary>
        /// Encrypt the descriptor in order to save it on the cloudprovider
        /// </summary>
        /// <returns>the encrypted descriptor</returns>
        byte[] EncryptDescriptor();
    }

}

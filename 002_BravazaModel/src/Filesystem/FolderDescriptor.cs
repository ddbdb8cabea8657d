namespace Bravaza.Model.Filesystem
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// The descriptor a folder is built with. It only holds the values; the folder's .bravaza
    /// file is written by the file crypt.
    /// </summary>
    public class FolderDescriptor : IDescriptor
    {
        public byte[] EncryptedContent { get; set; }
        public string Name { get; set; }
        public string Guid { get; set; }
        public string ParentGuid { get; set; }
        public string OwnerGuid { get; set; }
        public string OldParentGuid { get; set; }
        public DateTime DeletionTime { get; set; }
        public byte[] DecryptedKey { get; private set; }
        public long DescriptorVersion { get; set; }
        public string Type { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CreatedDateTimeString { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public string ModifiedDateTimeString { get; set; }
        public byte[] Thumbnail { get; set; }
        public Dictionary<string, string> ExtraProperties { get; set; }
        public string Path { get; set; }

        /// <summary>
        /// The name, guids, type, version and times as elements of a descriptor element.
        /// </summary>
        public XmlDocument DescriptorXml
        {
            get
            {
                var xml = new XmlDocument();
                var root = xml.AppendChild(xml.CreateElement("descriptor"));
                var values = new Dictionary<string, object>
                {
                    { "name", Name }, { "guid", Guid }, { "parent", ParentGuid }, { "owner", OwnerGuid }, { "type", Type },
                    { "descriptorVersion", DescriptorVersion }, { "created", CreatedDateTime.ToString("o") }, { "modified", ModifiedDateTime.ToString("o") }
                };
                foreach (var value in values)
                {
                    root.AppendChild(xml.CreateElement(value.Key)).InnerText = Convert.ToString(value.Value);
                }
                return xml;
            }
        }

        /// <summary>
        /// Folders are encrypted by the file crypt with their store's key, not by the descriptor.
        /// </summary>
        public byte[] EncryptDescriptor()
        {
            throw new NotSupportedException();
        }

        public static IDescriptor Create()
        {
            return new FolderDescriptor { Type = "Folder", ExtraProperties = new Dictionary<string, string>() };
        }
    }
}

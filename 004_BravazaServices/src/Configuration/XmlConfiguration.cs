using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Configuration kept in an XML file. Keys are XPath expressions from the document root, e.g.
  /// "/userconfig/setupfinished", and a property's value is the text of the first matching node.
  /// An empty file or stream gives an empty configuration.
  /// </summary>
  public class XmlConfiguration : HierarchicalConfiguration, IXmlConfiguration, IFileConfiguration
  {
    private XmlDocument _document = new XmlDocument();

    /// <summary>
    /// Load the configuration from the given file. A missing file gives an empty configuration
    /// that Save creates.
    /// </summary>
    public XmlConfiguration(FileInfo file)
    {
      // The caller's FileInfo may have cached Exists before the file was created.
      file.Refresh();
      FileName = file.FullName;
      if (file.Exists)
        Load();
    }

    /// <summary>
    /// Load the configuration from the file at the given path.
    /// </summary>
    public XmlConfiguration(string path)
    {
      FileName = path;
      Load();
    }

    /// <summary>
    /// Read the configuration from the stream, which is left open. Set FileName before Save.
    /// </summary>
    public XmlConfiguration(Stream stream)
    {
      using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
      {
        Read(reader);
      }
    }

    /// <summary>
    /// Save after each AddProperty, SetProperty and RemoveProperty
    /// </summary>
    public bool AutoSave { get; set; }

    /// <summary>
    /// The file that Load reads and Save writes
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// Read the configuration from FileName, dropping unsaved changes.
    /// </summary>
    public void Load()
    {
      using (var reader = new StreamReader(FileName, true))
      {
        Read(reader);
      }
    }

    /// <summary>
    /// Write the configuration to FileName.
    /// </summary>
    public void Save()
    {
      _document.Save(FileName);
    }

    /// <summary>
    /// Text of the first node at the key, or null if there is none.
    /// </summary>
    public override object GetProperty(string key)
    {
      var node = _document.SelectSingleNode(key);
      return node == null ? null : node.InnerText;
    }

    /// <summary>
    /// Replace the content of the first node at the key with the value, or add the node if there
    /// is none.
    /// </summary>
    public override void SetProperty(string key, object value)
    {
      var node = _document.SelectSingleNode(key);
      if (node == null)
      {
        AddProperty(key, value);
        return;
      }
      node.InnerText = Convert.ToString(value);
      Changed();
    }

    /// <summary>
    /// Append an element at the key, even if one already exists there. Missing ancestors,
    /// the root included, are created.
    /// </summary>
    public override void AddProperty(string key, object value)
    {
      string[] names = key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      XmlNode parent = _document;
      for (int i = 0; i < names.Length; i++)
      {
        XmlNode node = parent[names[i]];
        // The last element is appended anew, except the root, as a document holds only one.
        if (node == null || (i == names.Length - 1 && parent != _document))
          node = parent.AppendChild(_document.CreateElement(names[i]));
        parent = node;
      }
      if (value != null)
        parent.InnerText = value.ToString();
      Changed();
    }

    /// <summary>
    /// Remove every element at the key.
    /// </summary>
    /// <returns>True if an element was removed</returns>
    public override bool RemoveProperty(string key)
    {
      // Count reads the whole selection, so removing its nodes below does not disturb it.
      var nodes = _document.SelectNodes(key);
      if (nodes.Count == 0)
        return false;
      foreach (XmlNode node in nodes)
      {
        node.ParentNode.RemoveChild(node);
      }
      Changed();
      return true;
    }

    /// <summary>
    /// First node at the path, or null.
    /// </summary>
    public IConfigurationNode GetNodeByPath(string path)
    {
      return XmlConfigurationNode.Create(_document.SelectSingleNode(path));
    }

    /// <summary>
    /// First node at the path whose text equals the value, or null.
    /// </summary>
    public IConfigurationNode GetNodeByPathAndValue(string path, string value)
    {
      foreach (XmlNode node in _document.SelectNodes(path))
      {
        if (node.InnerText == value)
          return XmlConfigurationNode.Create(node);
      }
      return null;
    }

    private void Read(TextReader reader)
    {
      var document = new XmlDocument();
      string text = reader.ReadToEnd();
      if (!String.IsNullOrWhiteSpace(text))
        document.LoadXml(text);
      _document = document;
    }

    private void Changed()
    {
      if (AutoSave)
        Save();
    }
  }
}

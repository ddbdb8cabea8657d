/*
 * Wraps one XmlNode as an IConfigurationNode. Each member reads or edits that node in place, and
 * each node handed back passes through Create, so a lookup that finds nothing yields null rather
 * than a wrapper over null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Configuration node over an element or attribute of an XML document. Changes go straight to
  /// the document; the configuration that owns it saves them.
  /// </summary>
  internal sealed class XmlConfigurationNode : IConfigurationNode
  {
    private readonly XmlNode _node;

    internal XmlConfigurationNode(XmlNode node)
    {
      _node = node;
    }

    /// <summary>
    /// Wraps the node, or returns null for null.
    /// </summary>
    internal static IConfigurationNode Create(XmlNode node)
    {
      return node == null ? null : new XmlConfigurationNode(node);
    }

    public string Name
    {
      get { return _node.Name; }
    }

    public object Value
    {
      // The text of an element, or the value of an attribute.
      get { return _node.InnerText; }
      // Convert.ToString turns null into an empty string, and setting InnerText on an element
      // replaces all of its children with that one text.
      set { _node.InnerText = Convert.ToString(value); }
    }

    public IConfigurationNode Parent
    {
      get
      {
        var attribute = _node as XmlAttribute;
        // An attribute's ParentNode is null, so its element comes from OwnerElement; the root
        // element's parent is the document, not an element, so the root has no Parent.
        return Create(attribute != null ? attribute.OwnerElement : _node.ParentNode as XmlElement);
      }
    }

    public IList<IConfigurationNode> Children
    {
      // Only element children are listed, not text or comments, and the list is a copy taken at
      // the time of the call.
      get { return _node.ChildNodes.OfType<XmlElement>().Select(Create).ToList(); }
    }

    public bool HasAttributes
    {
      get { return _node.Attributes != null && _node.Attributes.Count > 0; }
    }

    public IEnumerable<IConfigurationNode> Attributes
    {
      get { return _node.Attributes == null ? Enumerable.Empty<IConfigurationNode>() : _node.Attributes.Cast<XmlNode>().Select(Create).ToList(); }
    }

    public IConfigurationNode AddChild(string name, object value)
    {
      var child = _node.OwnerDocument.CreateElement(name);
      if (value != null)
        child.InnerText = value.ToString();
      _node.AppendChild(child);
      return Create(child);
    }

    /// <summary>
    /// SetAttribute overwrites an attribute of the same name instead of adding a second one.
    /// </summary>
    public void AddAttribute(string name, object value)
    {
      ((XmlElement)_node).SetAttribute(name, Convert.ToString(value));
    }

    public void RemoveChild(string name)
    {
      // The indexer finds only the first child element with that name, so each call removes at
      // most one of several duplicates.
      var child = _node[name];
      if (child != null)
        _node.RemoveChild(child);
    }

    public void RemoveChildren()
    {
      while (_node.HasChildNodes)
        _node.RemoveChild(_node.FirstChild);
    }

    public IConfigurationNode GetChildByName(string name)
    {
      return Create(_node[name]);
    }

    public IConfigurationNode GetAttributeByName(string name)
    {
      return _node.Attributes == null ? null : Create(_node.Attributes[name]);
    }
  }
}

using System.Collections.Generic;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// A node of a hierarchical configuration: an element with its children and attributes, or an
  /// attribute.
  /// </summary>
  public interface IConfigurationNode
  {
    /// <summary>
    /// Name of the node
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Text of the node. Setting it replaces the node's content.
    /// </summary>
    object Value { get; set; }

    /// <summary>
    /// The element holding this node, or null for the root
    /// </summary>
    IConfigurationNode Parent { get; }

    /// <summary>
    /// Child elements in document order (empty if none)
    /// </summary>
    IList<IConfigurationNode> Children { get; }

    /// <summary>
    /// Indicates whether the node has attributes
    /// </summary>
    bool HasAttributes { get; }

    /// <summary>
    /// Attributes of the node
    /// </summary>
    IEnumerable<IConfigurationNode> Attributes { get; }

    /// <summary>
    /// Append a child element with the given value (no text if null)
    /// </summary>
    IConfigurationNode AddChild(string name, object value);

    /// <summary>
    /// Add or overwrite an attribute
    /// </summary>
    void AddAttribute(string name, object value);

    /// <summary>
    /// Remove the first child element with the given name, if any
    /// </summary>
    void RemoveChild(string name);

    /// <summary>
    /// Remove the content of the node, keeping its attributes
    /// </summary>
    void RemoveChildren();

    /// <summary>
    /// First child element with the given name, or null
    /// </summary>
    IConfigurationNode GetChildByName(string name);

    /// <summary>
    /// Attribute with the given name, or null
    /// </summary>
    IConfigurationNode GetAttributeByName(string name);
  }
}

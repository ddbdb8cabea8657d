using System;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Configuration of a subnode, holding its parent configuration and root node.
  /// </summary>
  [Serializable]
  public class SubnodeConfiguration : HierarchicalConfiguration
  {
    /// <summary>
    /// Create the subnode, given parent and Root node
    /// </summary>
    internal SubnodeConfiguration(HierarchicalConfiguration parent, IConfigurationNode root)
    {
      _parent = parent;
      _root = root;
    }
  }
}

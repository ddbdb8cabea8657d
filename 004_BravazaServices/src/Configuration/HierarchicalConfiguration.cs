using System;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Extension of the abstract configuration in order to make it possible
  /// to fetch configuration depending on a root node, e.g. proxy connection
  /// </summary>
  [Serializable]
  public abstract class HierarchicalConfiguration : AbstractConfiguration
  {
    /// <summary>
    /// Parent configuration of the configuration
    /// </summary>
    protected HierarchicalConfiguration _parent;

    /// <summary>
    /// The root node of the configuration.
    /// </summary>
    protected IConfigurationNode _root;


    /// <summary>
    /// Default constructor.
    /// </summary>
    protected HierarchicalConfiguration()
    {
    }

    /// <summary>
    /// Generates a <see cref="SubnodeConfiguration"/> associated with the node selected by the 
    /// specified key. This base implementation returns null.
    /// </summary>
    /// <param name="key">The key used to select the target node</param>
    /// <param name="supportsUpdate"></param>
    /// <returns></returns>
    public virtual SubnodeConfiguration ConfigurationAt(string key, bool supportsUpdate)
    {
      // Subclasses that do not override this give callers null, not a subnode.
      return null;
    }
  }
}

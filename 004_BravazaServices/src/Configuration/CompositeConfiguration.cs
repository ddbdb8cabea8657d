using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// This configuration class will act as a sort of container class for all other configuration classes.
  /// </summary>
  public class CompositeConfiguration : AbstractConfiguration, ICompositeConfiguration
  {
    /// <summary>
    /// Order matters: earlier configurations take precedence on reads and writes, so the order they
    /// are added in sets the lookup priority.
    /// </summary>
    private readonly Collection<IConfiguration> _configurations = new Collection<IConfiguration>();

    /// <summary>
    /// Default constructor of the composite configuration object.
    /// </summary>
    internal CompositeConfiguration()
    {
      
    }

    /// <summary>
    /// Constructor of the composite configuration object which will add the
    /// configurations supplied.
    /// </summary>
    internal CompositeConfiguration(IEnumerable<IConfiguration> configs)
    {
      foreach (var config in configs)
      {
        _configurations.Add(config);
      }
    }

    /// <summary>
    /// This method iterate through all contained configurations and return the first 
    /// configured value for the supplied key.
    /// </summary>
    /// <param name="key">The key to look for in the contained configurations</param>
    /// <returns>First found value, and null if key is not found.</returns>
    public override object GetProperty(string key)
    {
      object value = null;
      foreach (IConfiguration config in _configurations)
      {
        // Lookup stops at the first non-null value, so a null stored in an earlier configuration
        // does not hide a value in a later one.
        value = config.GetProperty(key);
        if (value != null) break;
      }
      return value;
    }

    /// <summary>
    /// Sets a property to have the given value. The first configuration that contains a 
    /// value for the key will be updated with the value. 
    /// </summary>
    /// <param name="key">The name of the property</param>
    /// <param name="value">The value to set it to</param>
    public override void SetProperty(string key, object value)
    {
      // When no contained configuration has the key, nothing is written and the value is dropped
      // without error.
      foreach (IConfiguration config in _configurations)
      {
        if (config.ContainsKey(key))
        {
          config.SetProperty(key, value);
          // should exit foreach loop (for efficiency)
          break;
        }
      }
    }

    /// <summary>
    /// The property is removed from the first configuration that contains a 
    /// value for the key. 
    /// </summary>
    /// <param name="key">The name of the property</param>
    public override bool RemoveProperty(string key)
    {
      // The query is lazy, so FirstOrDefault makes it remove from the first configuration holding
      // the key only; it returns false when none do.
      return (
        (from configuration in _configurations
         where configuration.ContainsKey(key)
         select configuration.RemoveProperty(key)))
        .FirstOrDefault();
    }

    /// <summary>
    /// Finds the first configuration that contains a property value for the given key.
    /// </summary>
    /// <param name="key">The key to search for</param>
    /// <returns>The first IConfiguration to contain a value for that key, and null if no
    /// configurations contain the key.</returns>
    public IConfiguration GetSource(string key)
    {
      // Returns null when no configuration has a non-null value for the key.
      return _configurations
        .FirstOrDefault(configuration => configuration.ContainsKey(key));
    }

    /// <summary>
    /// Removes a specific config from the tree
    /// </summary>
    public void RemoveConfiguration(IConfiguration config)
    {
      _configurations.Remove(config);
    }

    /// <summary>
    /// Used by the library in order to construct a composite configuration out of many 
    /// configurations. 
    /// </summary>
    /// <param name="config"></param>
    protected void AddConfiguration(IConfiguration config)
    {
      // we don't accept null references because this would completely screw everything up.
      if (config != null)
      {
        // Duplicates are not checked; adding the same configuration twice only repeats it in the
        // lookup order.
        _configurations.Add(config);
      }
    }
  }
}

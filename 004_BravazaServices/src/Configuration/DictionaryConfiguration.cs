using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Generic wrapper for a standard Dictionary structure
  /// </summary>
  public class DictionaryConfiguration : AbstractConfiguration
  {
    private readonly Dictionary<string, object> _dictionary;

    /// <summary>
    /// Wrapper method for a standard Dictionary
    /// </summary>
    public DictionaryConfiguration(Dictionary<string, object> dictionary)
    {
      // The caller's dictionary is kept, not copied, so changes made through either side are
      // visible to both.
      _dictionary = dictionary;
    }

    /// <summary>
    /// Gets the property
    /// </summary>
    public override object GetProperty(string key)
    {
      // A missing key and a key stored with a null value both return null.
      if(_dictionary.ContainsKey(key))
        return _dictionary[key];
      return null;
    }

    /// <summary>
    /// Sets the property if exists or adds it
    /// </summary>
    public override void SetProperty(string key, object value)
    {
      if(_dictionary.ContainsKey(key))
        _dictionary[key] = value;
      else
        _dictionary.Add(key,value);
    }

    /// <summary>
    /// Gets all the properties from a given key, e.g. "users" 
    /// </summary>
    /// <param name="key">The key to search for</param>
    /// <returns>The collection of one or more properties (zero if the key is not found)</returns>
    public override Collection<object> GetProperties(string key)
    {
      Collection<object> res = new Collection<object>();
      // The result holds at most one item, because a dictionary key maps to a single value.
      if (_dictionary.ContainsKey(key))
        res.Add(_dictionary[key]);
      return res;
    }

    /// <summary>
    /// Returns the dictionary keys
    /// </summary>
    public override IEnumerator<string> Keys
    {
      get
      {
        return _dictionary.Keys.GetEnumerator();
      }
    }

  }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// The base interface of the configuration hierarchy.
  /// </summary>
  public interface IConfiguration
  {

    /// <summary>
    /// Fetch all keys
    /// </summary>
    IEnumerator<string> Keys { get; }

    /// <summary>
    /// Indicates whether or not an exception should be thrown when a particular 
    /// property in the hierarchy is null or otherwise missing.
    /// </summary>
    bool ThrowExceptionOnMissing { get; set; }

    /// <summary>
    /// Get an integer property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="Int32"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    int GetInt(string key);

    /// <summary>
    /// Get a byte property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="Byte"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    byte GetByte(string key);

    /// <summary>
    /// Get a char property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="Char"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    char GetChar(string key);

    /// <summary>
    /// Get a long property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="Int64"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    long GetLong(string key);

    /// <summary>
    /// Get a boolean property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as a <see cref="bool"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    bool GetBool(string key);

    /// <summary>
    /// Get a float property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="float"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    float GetFloat(string key);

    /// <summary>
    /// Get a double property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see cref="double"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    double GetDouble(string key);

    /// <summary>
    /// Get a string property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as a <see cref="string"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    string GetString(string key);

    /// <summary>
    /// Get a DateTime property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as a <see cref="DateTime"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    DateTime GetDateTime(string key);

    /// <summary>
    /// Returns a configuration property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an object</returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    object GetProperty(string key);

    /// <summary>
    /// Sets a property to have the given value. 
    /// </summary>
    /// <param name="key">The name of the property</param>
    /// <param name="value">The value to set it to</param>
    void SetProperty(string key, object value);

    /// <summary>
    /// Adds a property to the configuration. 
    /// </summary>
    /// <param name="key">The name of the property</param>
    /// <param name="value">The value to add</param>
    void AddProperty(string key, object value);

    /// <summary>
    /// Remove a property from the configuration
    /// </summary>
    /// <param name="key">The name of the property to remove</param>
    bool RemoveProperty(string key);

    /// <summary>
    /// Gets all the properties from a given key, e.g. "users"
    /// </summary>
    /// <param name="key">The key to search for</param>
    /// <returns>The collection of one or more properties (zero if the key is not found)</returns>
    Collection<object> GetProperties(string key);

    /// <summary>
    /// Determines whether a particular key exists in the configuration.
    /// </summary>
    /// <param name="key">The key to check</param>
    /// <returns>True if the key is contained in the configuration.</returns>
    bool ContainsKey(string key);

  }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// This class provides a basic implementation of the Configuration interface. 
  /// Type conversions are implemented in terms of IConfiguration.GetProperty.
  /// </summary>
  public class AbstractConfiguration : MarshalByRefObject, IConfiguration
  {
    /// <summary>
    /// Returns the keys in this instance...
    /// </summary>
    public virtual IEnumerator<string> Keys
    {
      get
      {
        throw new NotImplementedException("Keys");
      }
    }

    /// <summary>
    /// Indicates whether or not an exception should be thrown when a particular 
    /// property in the hierarchy is null or otherwise missing.
    /// </summary>
    public virtual bool ThrowExceptionOnMissing { get; set; }

    /// <summary>
    /// Gets a configuration property as an Integer.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see ceref="System.Int32"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public int GetInt(string key)
    {
      // With ThrowExceptionOnMissing off, a missing key reaches TryParse as null, which fails, so
      // a missing int becomes a ConversionException rather than a NoSuchElementException.
      string value = FetchProperty(key);
      int result;
      // Parsing uses the current culture, so group separators and signs follow the user's locale;
      // a value written under one culture may not read back under another.
      if (int.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a Byte.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see ceref="System.Byte"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public byte GetByte(string key)
    {
      // As with GetInt, a missing key falls through to a ConversionException unless
      // ThrowExceptionOnMissing is set.
      string value = FetchProperty(key);
      byte result;
      // Only 0 to 255 parse; "256" or "-1" fail TryParse and raise ConversionException instead of
      // wrapping.
      if (byte.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a char.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see>System.Char</see></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public char GetChar(string key)
    {
      string value = FetchProperty(key);
      // Only a value of exactly one character converts; an empty string, a longer string or a
      // missing key all raise ConversionException.
      if (value != null && value.Length == 1)
        return value[0];
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a long.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see>System.Int64</see></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public long GetLong(string key)
    {
      string value = FetchProperty(key);
      // Unlike the other numeric getters, a missing long yields 0 when ThrowExceptionOnMissing is
      // off, so callers cannot tell a missing key from a stored 0.
      if (value == null)
        return 0;
      long result;
      if (long.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a bool.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see>System.Bool</see></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public bool GetBool(string key)
    {
      string value = FetchProperty(key);
      bool result;
      // bool.TryParse accepts only "True" or "False", ignoring case and surrounding whitespace;
      // "1", "yes" or a missing key raise ConversionException.
      if (bool.TryParse(value, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a Float.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see ceref="System.Float"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public float GetFloat(string key)
    {
      string value = FetchProperty(key);
      float result;
      // NumberStyles.Float with the current culture means "1,5" parses as 1.5 under a
      // comma-decimal locale but fails under an invariant one.
      if (float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a Double.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an <see ceref="System.Double"/></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public double GetDouble(string key)
    {
      string value = FetchProperty(key);
      double result;
      if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property as a string.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as a string.</returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    public string GetString(string key)
    {
      // A missing key returns null rather than throwing unless ThrowExceptionOnMissing is set.
      return FetchProperty(key);
    }

    /// <summary>
    /// Gets a configuration property as a DateTime.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as a <see>System.DateTime</see></returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    /// <exception cref="ConversionException">Thrown if the value cannot be converted.</exception>
    public DateTime GetDateTime(string key)
    {
      string value = FetchProperty(key);
      DateTime result;
      // The value is parsed under the current culture, so the same stored text can give a
      // different date or fail on a machine with other regional settings.
      if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
        return result;
      throw new ConversionException("Unable to read configuration " + key);
    }

    /// <summary>
    /// Gets a configuration property.
    /// </summary>
    /// <param name="key">The name of the property to return</param>
    /// <returns>The property as an object</returns>
    /// <exception cref="NoSuchElementException">Thrown if the property cannot be found</exception>
    public virtual object GetProperty(string key)
    {
      throw new NotImplementedException("GetProperty");
    }

    /// <summary>
    /// Sets a property to have the given value
    /// </summary>
    /// <param name="key">The name of the property</param>
    /// <param name="value">The value to set it to</param>
    public virtual void SetProperty(string key, object value)
    {
      throw new NotImplementedException("SetProperty");
    }

    /// <summary>
    /// Adds the given property
    /// </summary>
    /// <param name="key">The name of the property</param>
    /// <param name="value">The value to add</param>
    public virtual void AddProperty(string key, object value)
    {
      throw new NotImplementedException("AddProperty");
    }

    /// <summary>
    /// Removes the given property
    /// </summary>
    /// <param name="key">The name of the property</param>
    public virtual bool RemoveProperty(string key)
    {
      throw new NotImplementedException("RemoveProperty");
    }

    /// <summary>
    /// Gets all the properties from a given key, e.g. "users"
    /// </summary>
    /// <param name="key">The key to look for, e.g. "users"</param>
    /// <returns>The collection of one or more properties (zero if the key is not found)</returns>
    public virtual Collection<object> GetProperties(string key)
    {
      throw new NotImplementedException("GetProperties");
    }

    /// <summary>
    /// Determines whether a particular key exists in the configuration.
    /// </summary>
    /// <param name="key">The key to check</param>
    /// <returns>True if the key is contained in the configuration.</returns>
    public virtual bool ContainsKey(string key)
    {
      // A key stored with a null value counts as absent here.
      return GetProperty(key) != null;
    }

    /// <summary>
    /// This is the single place where the missing-key policy is applied, so every typed getter
    /// shares the same behaviour for absent keys.
    /// </summary>
    private string FetchProperty(string key)
    {
      // Natural fetch to primitives. Keep null as null - it is apparently used from 
      // code and is acceptable in some circumstances.
      object obj = GetProperty(key);
      if (obj == null)
      {
        if (ThrowExceptionOnMissing)
          throw new NoSuchElementException(key);
        // ToString would otherwise cause NullReferenceException
        return null;
      }
      // Non-string values are converted through ToString, so the typed getters parse the object's
      // text form rather than casting it.
      return obj.ToString();
    }
  }
}

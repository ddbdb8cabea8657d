namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// A configuration kept as XML, addressed by XPath keys such as "/userconfig/setupfinished".
  /// </summary>
  public interface IXmlConfiguration : IConfiguration
  {
    /// <summary>
    /// First node at the given path, or null
    /// </summary>
    IConfigurationNode GetNodeByPath(string path);

    /// <summary>
    /// First node at the given path whose text equals the given value, or null
    /// </summary>
    IConfigurationNode GetNodeByPathAndValue(string path, string value);
  }
}

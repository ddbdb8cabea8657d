namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// A composite configuration combines multiple configuration
  /// </summary>
  public interface ICompositeConfiguration
  {
    /// <summary>
    /// This method returns the (first configured) configuration source for the
    /// configuration key specified.
    /// </summary>
    /// <param name="key">The key to look for</param>
    /// <returns>The (first configured) configuration source for the configuration key specified</returns>
    IConfiguration GetSource(string key);

    /// <summary>
    /// Remove a configuration from the composite tree
    /// </summary>
    void RemoveConfiguration(IConfiguration config);
  }
}

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// A configuration that is loaded from and saved to file.
  /// </summary>
  public interface IFileConfiguration
  {
    /// <summary>
    /// Save after each change of a property
    /// </summary>
    bool AutoSave { get; set; }

    /// <summary>
    /// Read the configuration from file
    /// </summary>
    void Load();

    /// <summary>
    /// Write the configuration to file
    /// </summary>
    void Save();
  }
}

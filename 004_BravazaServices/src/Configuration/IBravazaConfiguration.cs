namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// The configuration of the signed in user: the user file, the user device file and the
  /// application settings.
  /// </summary>
  public interface IBravazaConfiguration : IConfiguration
  {
    /// <summary>
    /// Save the user and user device configuration files
    /// </summary>
    void Save();
  }
}

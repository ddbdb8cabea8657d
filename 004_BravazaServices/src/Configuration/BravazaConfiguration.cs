using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Bravaza.Common;
using Bravaza.Services;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// This class fetches its configuration from three configurations:
  /// * User configuration (contains user specific config, e.g. UserGuid. Is dynamically created per user)
  /// * User device configuration (device specific config of the user)
  /// * Application configuration (Standard bravaza configuration, e.g Cloudservice base URL). 
  /// 
  /// Notice that it is also possible to fetch configuration stored in the bravaza_device.exe.config file.
  /// 
  /// This class is (partly) a singleton and every invocation of its constructor will store the created
  /// instance in the instance variable.
  /// </summary>
  public sealed class BravazaConfiguration : CompositeConfiguration, IBravazaConfiguration, IFileConfiguration
  {

    /// <summary>
    /// Each constructor call overwrites this, so Instance always returns the most recently built
    /// configuration, not the first.
    /// </summary>
    private static BravazaConfiguration _instance;
    private readonly XmlConfiguration _userConfiguration;
    private readonly XmlConfiguration _userDeviceConfiguration;
    private readonly IConfiguration _appConfiguration;

    /// <summary>
    /// Create a configuration based on two config files: A user config file and a user device configuration file
    /// </summary>
    /// <param name="userConfigurationFile">The user config file</param>
    /// <param name="userDeviceConfigurationFile">The user device config file</param>
    public BravazaConfiguration(FileInfo userConfigurationFile, FileInfo userDeviceConfigurationFile):
      this(new XmlConfiguration(userConfigurationFile), new XmlConfiguration(userDeviceConfigurationFile))
    {
    }

    /// <summary>
    /// Create a configuration based on two config files: A user config file and a user device configuration file
    /// </summary>
    /// <param name="userConfiguration">The user config file</param>
    /// <param name="userDeviceConfiguration">The user device config file</param>
    public BravazaConfiguration(Stream userConfiguration, Stream userDeviceConfiguration) :
      this(new XmlConfiguration(userConfiguration), new XmlConfiguration(userDeviceConfiguration))
    {
    }

    /// <summary>
    /// Private constructor of Bravaza configuration. Notice that a <see cref="XmlConfiguration"/> is
    /// always converted to a composite out of user configuration, user device configuration and app configuration
    /// </summary>
    private BravazaConfiguration(XmlConfiguration userConfiguration, XmlConfiguration userDeviceConfiguration)
    {
      // The new object is published as the shared instance before its fields are assigned.
      _instance = this;
      _userConfiguration = userConfiguration;
      _userDeviceConfiguration = userDeviceConfiguration;

      //Fetch the application configuration (bravaza_device.exe.config)
      var appConfigProperties = ConfigurationManager.AppSettings.AllKeys.ToDictionary(key => key, key => (object)ConfigurationManager.AppSettings[key]);
      _appConfiguration = new DictionaryConfiguration(appConfigProperties);

      //Add the configurations to the composite
      AddConfiguration(_userConfiguration);
      AddConfiguration(_userDeviceConfiguration);
      AddConfiguration(_appConfiguration);

    }


    /// <summary>
    /// Returns a (private) instance to the Bravaza configuration object. Using XmlConfiguration ensures that
    /// the configuration is composed. 
    /// </summary>
    public static BravazaConfiguration Instance
    {
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// Check the credential node to fetch the last used username credential if available
    /// </summary>
    public static UserCredential PersistedUsername
    {
      get
      {
        UserCredential credential = null;
        try
        {
          // Reads the shared device file, not the per-user files, so the remembered login is the
          // same for every user of this Windows profile.
          IConfigurationNode defaultCredential = DeviceConfiguration.GetNodeByPath(DefaultCredentialPath);
          if (defaultCredential != null && defaultCredential.Children != null)
          {
            // Only the first stored credential is used. A Children collection that is empty throws
            // here, and that exception is swallowed, so the result is null.
            credential = CreateCredentialFromNode(defaultCredential.Children[0]);
          }
        }
        catch (Exception)
        {
        }
        return credential;
      }
    }

    /// <summary>
    /// Configuration file info. Not available for this configuration.
    /// </summary>
    public FileInfo ConfigurationFileInfo
    {
      get
      {
        return null;
      }
      set
      {
        throw new NotImplementedException("Setting configfile");
      }
    }

    /// <summary>
    /// Set the auto safe flag. 
    /// </summary>
    public bool AutoSave
    {
      // Reports true only when both XML files have AutoSave on; the setter always changes both
      // together.
      get { return this._userConfiguration.AutoSave && this._userDeviceConfiguration.AutoSave; }
      set
      {
        _userConfiguration.AutoSave = value;
        _userDeviceConfiguration.AutoSave = value;
      }
    }

    /// <summary>
    /// Fetch the user device configuration.
    /// </summary>
    public IXmlConfiguration UserDeviceConfig
    {
      get
      {
        return _userDeviceConfiguration;
      }
    }

    /// <summary>
    /// Last conversion path
    /// </summary>
    public const string LastConversionPath = "/userconfig/lastconversion";

    /// <summary>
    /// User config containing cloud service base url
    /// </summary>
    public const string CloudServicePath = "/userconfig/cloudservice";

    public const string SkipEnablePasswordRecoveryPath = "/userconfig/skipenablepasswordrecovery";

    /// <summary>
    /// Current version of the bravaza application
    /// </summary>
    public const string CurrentVersion = "/deviceconfig/currentversion";

    /// <summary>
    /// UserConfiguration indicating that initial pw/recovery have finished and the system is ready to use
    /// </summary>
    public const string SetupFinished = "/userconfig/setupfinished";

    /// <summary>
    /// DeviceConfiguration containing a unique identifier that specifies the same device across all accounts and the number of times this device has been deactivated.
    /// </summary>
    public const string ClientidPath = "/deviceconfig/clientid";

    /// <summary>
    /// UserConfiguration containing the user's public/private keys
    /// </summary>
    public const string KeypairPath = "/userconfig/keypair";

    /// <summary>
    /// UserConfiguration node containing the Private Key
    /// </summary>
    public const string PrivateKeyPath = "/userconfig/keypair/private";

    /// <summary>
    /// Authentication phrase, used with vault token login
    /// </summary>
    public const string AuthenticationPhrasePath = "/userconfig/authenticationphrase";

    /// <summary>
    /// Skip intro should always be false, this is a trigger used to enable a demo-onboarding process.
    /// </summary>
    public const string SkipIntro = "/userconfig/skipintro";

    /// <summary>
    /// Path to the default import path, e.g. Desktop/Bravaza.
    /// </summary>
    public const string DefaultImportPath = "/deviceconfig/defaultimportpath";

    /// <summary>
    /// Path to the default export path, e.g. Desktop/Bravaza
    /// </summary>
    public const string DefaultExportPath = "/deviceconfig/defaultexportpath";
    
    /// <summary>
    /// Window height
    /// </summary>
    public const string WindowHeight = "/deviceconfig/windowheight";

    /// <summary>
    /// Window width
    /// </summary>
    public const string WindowWidth = "/deviceconfig/windowwidth";

    /// <summary>
    /// User preferences
    /// </summary>
    public const string PreferencesPath = "/deviceconfig/preferences";

    #region Path/file constants

    /// <summary>
    /// Path to the application data directory
    /// </summary>
    public const string DirectoryAppData = "Bravaza";

    /// <summary>
    /// Path to the folder "Bravaza" containing json files e.g. contacts, organisations
    /// </summary>
    public const string DirectoryBravazaFolder = "Bravaza";

    /// <summary>
    /// Path to the folder "Bravaza Encrypted" containing encrypted PIM file (e.g. coordinates)
    /// </summary>
    public const string DirectoryEncryptedFolder = "Bravaza Encrypted";

    /// <summary>
    /// Path to the DB folder
    /// </summary>
    public const string DirectoryDB = "DB";

    #endregion

    #region Private constants

    /// <summary>
    /// Prefix of all user configuration parameters
    /// </summary>
    private const string UserConfPrefix = "/userconfig";

    /// <summary>
    /// Prefix of all device configuration parameters
    /// </summary>
    private const string DeviceConfPrefix = "/deviceconfig";

    /// <summary>
    /// Deprecated: Old path to the credentials
    /// </summary>
    private const string OldDefaultCredentialPath = "/known-credentials";

    /// <summary>
    /// Path to the default credentials. 
    /// </summary>
    private const string DefaultCredentialPath = "/deviceconfig/known-credentials";

    /// <summary>
    /// Path to the public keys containing all public keys known from Bravaza Manager
    /// </summary>
    private const string PublicKeysPath = "/deviceconfig/public-keys";

    /// <summary>
    /// Path to public key node containing a public key and a user guid
    /// </summary>
    private const string PublicKeyPath = "/deviceconfig/public-keys/public-key";

    /// <summary>
    /// Path to credential of a user that has logged in to this device
    /// </summary>
    private const string CredentialPath = "/known-credential";

    /// <summary>
    /// Path to username. User supplied username
    /// </summary>
    private const string UsernameCredentialPath = "/deviceconfig/known-credentials/known-credential/username";

    /// <summary>
    /// Path to autologin. Value is either true or false, depending on user login choices
    /// </summary>
    private const string AutoLoginCredentialPath = "/deviceconfig/known-credentials/known-credential/autologin";

    /// <summary>
    /// The bravaza config file extension
    /// </summary>
    private const string ConfigExtension = ".config";

    /// <summary>
    /// Timestamp for the last usage of this credential
    /// </summary>
    private const string UsageAttribute = "usage-datetime";

    /// <summary>
    /// Path to the password node (label)
    /// </summary>
    private const string PasswordNodeName = "password";

    /// <summary>
    /// Path to the proxy credentials. Only one proxy credentials can be set in the Bravaza app
    /// </summary>
    private const string ProxyCredentials = "/deviceconfig/proxycredentials";

    /// <summary>
    /// Path to the proxy credentials username
    /// </summary>
    private const string ProxyUsername = "username";

    /// <summary>
    /// Path to the proxy credentials password
    /// </summary>
    private const string ProxyPassword = "password";

    #endregion

    /// <summary>
    /// Format for datetime presentation: Sortable with capitals see http://msdn.microsoft.com/en-us/library/h3e6z558.aspx
    /// </summary>
    private static readonly DateTimeFormatInfo DateTimeFormat = new DateTimeFormatInfo();

    /// <summary>
    /// Instance of of the device configuration (device configuration is static and not changable per user).
    /// </summary>
    private static readonly XmlConfiguration DeviceConfiguration = new XmlConfiguration(DeviceConfigurationFile);

    /// <summary>
    /// Resolving this file has side effects: it may rename a legacy file or create and save a new
    /// one, so it runs once when the class is first used.
    /// </summary>
    private static FileInfo DeviceConfigurationFile
    {
      get
      {
        FileInfo deviceConfigurationFile;
        var localAppData = GetAppDataDir();

        // Check for all known config files for the device config. 
        deviceConfigurationFile = new FileInfo(Path.Combine(localAppData.FullName, "bravaza_device.config"));
        if (!deviceConfigurationFile.Exists)
        {
          // Check for legacy configuration files
          var legacyDeviceConfigurationFile = new FileInfo(Path.Combine(localAppData.FullName, "branonix_device.config"));
          if (legacyDeviceConfigurationFile.Exists)
          {
            // The legacy file is renamed rather than copied, so after the first run only the new
            // name exists.
            File.Move(Path.Combine(localAppData.FullName, "branonix_device.config"), Path.Combine(localAppData.FullName, "bravaza_device.config"));
            deviceConfigurationFile = new FileInfo(Path.Combine(localAppData.FullName, "bravaza_device.config"));
          }
          else
          {
            XmlConfiguration deviceConfig;
            // The file is created and read empty, given an empty credentials node, and then saved
            // by path once the creation stream has been closed.
            using (var fs = deviceConfigurationFile.Create())
            {
              deviceConfig = new XmlConfiguration(fs);
              deviceConfig.AddProperty(DefaultCredentialPath, string.Empty);
            }
            deviceConfig.FileName = deviceConfigurationFile.FullName;
            deviceConfig.Save();
          }
        }
        return deviceConfigurationFile;
      }
    }

    /// <summary>
    /// Persist the given credential in the Bravaza local configuration file 
    /// </summary>
    /// <param name="credential">Credential to store</param>
    public static void StoreCredential(UserCredential credential)
    {
      try
      {
        // IsStored is true only when LastUsed is set, which happens when a credential is read back
        // from the file.
        if (credential.IsStored)
        {
          if (credential.StoreUsername)
          {
            UpdateUsernameTimestampAndPassword(credential);
          }
          else
          {
            // RemoveCredentialFromStore drops every stored credential, not only this one.
            RemoveCredentialFromStore(credential);
          }
        }
        else if (credential.StoreUsername)
        {
          PersistCredential(credential);
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Remove the given credential from the credential store
    /// </summary>
    /// <param name="credential">credential to remove</param>
    public static void RemoveCredentialFromStore(UserCredential credential)
    {
      RemoveAllCredentialsFromStore();
    }

    /// <summary>
    /// Remove all credentials from the credential store
    /// </summary>
    public static void RemoveAllCredentialsFromStore()
    {
      // If the credentials node is missing, this throws a NullReferenceException.
      var defaultUserCredential = DeviceConfiguration.GetNodeByPath(DefaultCredentialPath);
      defaultUserCredential.RemoveChildren();
      DeviceConfiguration.Save();
    }

    /// <summary>
    /// Update the given credential from the stored credentials in the known-user-list
    /// </summary>
    /// <param name="credential">credential to update</param>
    public static void UpdateUsernameTimestampAndPassword(UserCredential credential)
    {
      if (credential == null) return;
      try
      {
        // The stored username is the base64 of the bytes of the credential, so this lookup matches
        // only when those bytes are the same as when they were saved.
        IConfigurationNode existingNode = DeviceConfiguration.GetNodeByPathAndValue(UsernameCredentialPath, Convert.ToBase64String(credential.Username));
        // Update parent node that contains username and last usage
        if (existingNode != null && existingNode.Parent != null)
        {
          if (existingNode.Parent.HasAttributes)
          {
            // If the parent already has attributes but none is the usage timestamp, nothing is
            // added and the timestamp is left unchanged.
            foreach (IConfigurationNode attribute in existingNode.Parent.Attributes)
            {
              if (attribute.Name.Equals(UsageAttribute))
              {
                // The time is stored in UTC with the sortable pattern, for example
                // "2024-03-05T14:07:09", so CreateCredentialFromNode can parse it back with the
                // same format.
                attribute.Value = DateTime.Now.ToUniversalTime().ToString(DateTimeFormat.SortableDateTimePattern);
              }
            }
          }
          else
            existingNode.Parent.AddAttribute(UsageAttribute, DateTime.Now.ToUniversalTime().ToString(DateTimeFormat.SortableDateTimePattern));
          
          if (credential.StorePassword)
          {
            // The old password is removed first so at most one password child remains.
            existingNode.Parent.RemoveChild(PasswordNodeName);
            // add sibling that contains password
            existingNode.Parent.AddChild(PasswordNodeName, Convert.ToBase64String(credential.Password));
          }
          else
          {
            // Remove password if not allowed to store it
            existingNode.Parent.RemoveChild(PasswordNodeName);
          }
          DeviceConfiguration.Save();
        }
      }
      catch (Exception)
      {
      }
      
    }


    /// <summary>
    /// Persist the given credential in the Bravaza local configuration file
    /// </summary>
    /// <param name="credential">Credential to store</param>
    public static void PersistCredential(UserCredential credential)
    {
      // We don't want to store empty usernames
      if (credential.Username == null || credential.Username.Length <= 0)
      {
        return;
      }

      // Check for the default credentials property in the deviceconfig, add an empty one if none exists. This should only be the case
      // on a legacy deployment that hasn't been upgraded. 
      if (DeviceConfiguration.GetNodeByPath(DefaultCredentialPath) != null)
      {
        // Any existing credentials are cleared, so only one remembered login is kept at a time.
        DeviceConfiguration.GetNodeByPath(DefaultCredentialPath).RemoveChildren();
      }
      else
      {
        DeviceConfiguration.AddProperty(DefaultCredentialPath, string.Empty);
      }

      // Removing the leading slash from "/known-credential" gives the element name
      // "known-credential", the one UsernameCredentialPath expects.
      IConfigurationNode knownCredentialNode = DeviceConfiguration.GetNodeByPath(BravazaConfiguration.DefaultCredentialPath).AddChild(BravazaConfiguration.CredentialPath.Substring(1), null);
      // The username element is named with the ProxyUsername constant, which is the same text,
      // "username", that the read paths look for.
      knownCredentialNode.AddChild(ProxyUsername, Convert.ToBase64String(credential.Username));

      // Only store password if requested
      if (credential.Password != null && credential.Password.Length > 0 && credential.StorePassword)
      {
        knownCredentialNode.AddChild(PasswordNodeName, Convert.ToBase64String(credential.Password));
      }

      knownCredentialNode.AddAttribute(UsageAttribute, DateTime.Now.ToUniversalTime().ToString(DateTimeFormat.SortableDateTimePattern));
      DeviceConfiguration.Save();
    }

    /// <summary>
    /// Fetch all public keys from the device configuration. 
    /// </summary>
    /// <returns>Dictionary of public keys and corresponding user guid</returns>
    public static Dictionary<BravazaGuid, string> FetchPublicKeys()
    {
      var publicKeys = new Dictionary<BravazaGuid, string>();
      var publicKeysNode = DeviceConfiguration.GetNodeByPath(BravazaConfiguration.PublicKeysPath);
      if (publicKeysNode != null)
      {
        foreach (var node in publicKeysNode.Children)
        {
          // A node without a userguid attribute throws here. A repeated guid keeps its last key
          // instead of failing.
          publicKeys[new BravazaGuid(node.GetAttributeByName("userguid").Value.ToString())] = node.Value.ToString(); 
        }
      }
      return publicKeys;
    }

    /// <summary>
    /// Store public keys in the local device configuration file
    /// </summary>
    /// <param name="publicKeys">Dictionary of public keys and corresponding user guid</param>
    public static void StorePublicKeys(Dictionary<BravazaGuid, string> publicKeys)
    {
      var publicKeysNode = DeviceConfiguration.GetNodeByPath(BravazaConfiguration.PublicKeysPath);
      if (publicKeysNode != null)
      {
        // The stored set is replaced wholesale; keys not in the dictionary passed in are lost.
        publicKeysNode.RemoveChildren();
      }
      else
      {
        DeviceConfiguration.AddProperty(BravazaConfiguration.PublicKeysPath, string.Empty);
        publicKeysNode = DeviceConfiguration.GetNodeByPath(BravazaConfiguration.PublicKeysPath);
      }

      foreach (var entry in publicKeys)
      {
        var node = publicKeysNode.AddChild("public-key", entry.Value);
        node.AddAttribute("userguid", entry.Key.ToString());
      }

      DeviceConfiguration.Save();
    }

    /// <summary>
    /// Update the user preference AutoLogin to autoLogin
    /// </summary>
    public static void UpdateAutoLogin(bool autoLogin)
    {
      DeviceConfiguration.SetProperty(BravazaConfiguration.AutoLoginCredentialPath, autoLogin);
      DeviceConfiguration.Save();
    }

    /// <summary>
    /// Create a new configuration based on the given username
    /// </summary>
    /// <param name="username">The user name</param>
    /// <returns>File info of the user config file</returns>
    public static FileInfo UserConfigFilePath(string username)
    {
      var localAppData = GetAppDataDir();
      // GetFileInDirectory rejects user names that would place the file outside the app data
      // directory, such as "..\\x".
      return GetFileInDirectory(localAppData.FullName, username + ConfigExtension);
    }

    /// <summary>
    /// User configuration file path for the user device configuration file
    /// </summary>
    /// <param name="username">The username</param>
    /// <returns>FileInfo pointing to user device configuration file</returns>
    public static FileInfo UserDeviceConfigFilePath(string username)
    {
      var localAppData = GetAppDataDir();
      // GetAppDataDir already creates the directory, so this only fails if that creation did not
      // take effect.
      if (!localAppData.Exists)
      {
        throw new InvalidProgramException("Local App data path not found");
      }
      return GetFileInDirectory(localAppData.FullName, username + "_device.config");
    }

    /// <summary>
    /// Create a user device config file
    /// </summary>
    /// <param name="username">Name of the file to create, corresponds to the username of the user</param>
    public static void CreateNewUserDeviceConfigFile(string username)
    {
      var userDeviceConfig = UserDeviceConfigFilePath(username);

      // Create configuration file if not it doesnt already exist
      if (!userDeviceConfig.Exists)
      {
        // An empty file is created first and then written through XmlConfiguration by path, once
        // the creation handle has been closed.
        using (userDeviceConfig.Create())
        {
        }
        
        var xmlConfiguration = new XmlConfiguration(userDeviceConfig.FullName);
        xmlConfiguration.AddProperty(DeviceConfPrefix, string.Empty);
        xmlConfiguration.Save();
      }
    }

    /// <summary>
    /// Path to Bravaza App data directory
    /// </summary>
    /// <returns>FileInfo to the Bravaza app data directory</returns>
    public static DirectoryInfo GetAppDataDir()
    {
      string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      var directoryInfo = new DirectoryInfo(Path.Combine(applicationData, DirectoryAppData));
      if (!directoryInfo.Exists)
      {
        directoryInfo.Create();
      }
      return directoryInfo;
    }

    /// <summary>
    /// Path to the Bravaza app DB directory
    /// </summary>
    /// <returns>Fileinfo to the App DB folder</returns>
    public static DirectoryInfo GetDBDir()
    {
      return new DirectoryInfo(Path.Combine(GetAppDataDir().FullName, DirectoryDB));
    }

    /// <summary>
    /// Create a new user config file based on username
    /// </summary>
    /// <param name="username">Username to create config for</param>
    /// <returns>Bravaza configuration that combines user conf device conf and application conf</returns>
    public static BravazaConfiguration CreateNewUserConfigFile(string username)
    {
      var userconfig = UserConfigFilePath(username);

      // Returns null when the user's config file already exists; callers must use GetUserConfig
      // for an existing user.
      if (!userconfig.Exists)
      {
        using (userconfig.Create())
        {
        }

        var xmlConfiguration = new XmlConfiguration(userconfig.FullName);
        xmlConfiguration.AddProperty(UserConfPrefix, string.Empty);
        xmlConfiguration.Save();

        // A fresh FileInfo is taken so that Exists and Length reflect the file just written
        // instead of the state cached before.
        userconfig = new FileInfo(userconfig.FullName);
        CreateNewUserDeviceConfigFile(username);

        var userDeviceConfigFile = UserDeviceConfigFilePath(username);
        // Constructing the configuration replaces the shared Instance.
        var configuration = new BravazaConfiguration(userconfig, userDeviceConfigFile);
        configuration.Save();
        return configuration;
      }
      return null;
    }

    /// <summary>
    /// Fetch the given user configuration. User device configurations are automatically
    /// created unless they exist.
    /// </summary>
    /// <param name="userName">The user name</param>
    /// <returns>Bravaza configuration to the user</returns>
    public static BravazaConfiguration GetUserConfig(string userName)
    {
      var userConfig = UserConfigFilePath(userName);
      if (!userConfig.Exists)
      {
        // Looks for an old-location config by turning the "Zenvivik" segment of the local app data
        // path into "Zenvivik AS".
        var oldConfigFile = GetFileInDirectory(
            System.Windows.Forms.Application.LocalUserAppDataPath.Replace("Zenvivik", "Zenvivik AS"), 
            userName + ConfigExtension
          );
        if(oldConfigFile.Exists)
        {
          // We found the old configuration file, try and copy it
          userConfig = MoveConfigurationFiles(userName, userConfig, oldConfigFile);                     
        }
        else
        {
          throw new FileNotFoundException("No user config file " + userConfig.FullName);          
        } 
      }

      var userDeviceConfig = UserDeviceConfigFilePath(userName);
      if (!userDeviceConfig.Exists)
      {
        CreateNewUserDeviceConfigFile(userName);
      }

      return new BravazaConfiguration(userConfig, userDeviceConfig);
    }

    /// <summary>
    /// Store proxy username and password
    /// </summary>
    /// <param name="username">username to store</param>
    /// <param name="password">password to store for this username</param>
    public static void StoreProxyInfo(string username, string password)
    {
      if (String.IsNullOrEmpty(username)) return;

      // Setting the value to empty before adding children relies on SetProperty replacing the
      // node's earlier contents; both values are stored encrypted and then base64 encoded.
      DeviceConfiguration.SetProperty(ProxyCredentials, string.Empty);
      var proxyNode = DeviceConfiguration.GetNodeByPath(ProxyCredentials);
      proxyNode.AddChild(ProxyUsername, Convert.ToBase64String(SecurityExtensions.Encrypt(username)));
      proxyNode.AddChild(PasswordNodeName, Convert.ToBase64String(SecurityExtensions.Encrypt(password)));
      DeviceConfiguration.Save();
    }

    /// <summary>
    /// Get proxy username and password stored in device configuration
    /// </summary>
    /// <returns>Network credential containing proxy settings</returns>
    public static NetworkCredential GetProxyInfo()
    {
      var proxyNode = DeviceConfiguration.GetNodeByPath(ProxyCredentials);
      if(proxyNode == null) return null;
      // A proxy node that lacks either child throws a NullReferenceException here instead of
      // returning null.
      var username = proxyNode.GetChildByName(ProxyUsername).Value as string;
      var password = proxyNode.GetChildByName(PasswordNodeName).Value as string;

      if (username == null || password == null)
      {
        return null;
      }
      return new NetworkCredential(
        SecurityExtensions.Decrypt(username), 
        SecurityExtensions.Decrypt(password));
    }

    /// <summary>
    /// Add a new key and its value to the internal configuration
    /// </summary>
    /// <param name="key">The key to the property</param>
    /// <param name="value">The value of the property</param>
    public void AddUserConfig(string key, string value)
    {
      AddUserConfig(key, value, true);
    }

    /// <summary>
    /// Append props to the internal configuration (even if the key already exists)
    /// </summary>
    /// <param name="key">The key to the property</param>
    /// <param name="value">The value of the property</param>
    public void AppendUserConfig(string key, string value)
    {
      AddUserConfig(key, value, false);
    }

    /// <summary>
    /// Puts all the keys and values to the device config object
    /// </summary>
    /// <param name="key">The key to the property</param>
    /// <param name="value">The value of the property</param>
    public void AddUserDeviceConfig(string key, string value)
    {
      AddUserDeviceConfig(key, value, true);
    }

    /// <summary>
    /// Appends all given properties to the user device configuration.
    /// </summary>
    /// <param name="key">The key to the property</param>
    /// <param name="value">The value of the property</param>
    public void AppendUserDeviceConfig(string key, string value)
    {
      AddUserDeviceConfig(key, value, false);
    }

    /// <summary>
    /// Adds a key/value pair to the configuration.
    /// </summary>
    /// <param name="key">The key to the property</param>
    /// <param name="value">The value of the property</param>
    public override void AddProperty(string key, object value)
    {
      // Keys that begin with "/deviceconfig" go to the user device file; every other key is
      // prefixed with "/userconfig" and goes to the user file.
      if (key.StartsWith(DeviceConfPrefix, StringComparison.Ordinal))
        AddUserDeviceConfig(key, value, false);
      else
        AddUserConfig(key, value, false);
    }

    /// <summary>
    /// Sets a key/value pair in the configuration. 
    /// </summary>
    /// <param name="key">The key to set the value for</param>
    /// <param name="value">The value to set</param>
    public override void SetProperty(string key, object value)
    {
      if (key.StartsWith(DeviceConfPrefix, StringComparison.Ordinal))
        AddUserDeviceConfig(key, value, true);
      else
        AddUserConfig(key, value, true);
    }

    /// <summary>
    /// Create a new user configuration node
    /// </summary>
    /// <param name="name">Name of the new user configuration node</param>
    /// <returns>XmlNode</returns>
    public System.Xml.XPath.IXPathNavigable NewUserConfigNode(string name)
    {
      XmlDocument doc = new XmlDocument();
      // The element is created from a freshly loaded copy of the file, so it belongs to that
      // document and not to the in-memory configuration.
      doc.Load(this._userConfiguration.FileName);
      return doc.CreateElement(name);
    }

    /// <summary>
    /// Create a new user configuration node
    /// </summary>
    /// <param name="name">Name of the new user device configuration node</param>
    /// <returns>XmlNode</returns>
    public System.Xml.XPath.IXPathNavigable NewUserDeviceConfigNode(string name)
    {
      XmlDocument doc = new XmlDocument();
      doc.Load(this._userDeviceConfiguration.FileName);
      return doc.CreateElement(name);
    }

    /// <summary>
    /// Remove the property from the user configuration
    /// </summary>
    /// <param name="searchPath">Search path in Xpath format, e.g. /xpath</param>
    public void RemoveUserProperty(string searchPath)
    {
      _userConfiguration.RemoveProperty(searchPath);
    }

    /// <summary>
    /// Remove the property from the user device configuration
    /// </summary>
    /// <param name="searchPath">Search path in Xpath format, e.g. /xpath</param>
    public void RemoveUserDeviceProperty(string searchPath)
    {
      _userDeviceConfiguration.RemoveProperty(searchPath);
    }

    /// <summary>
    /// Load the user and user device configuration file
    /// </summary>
    public void Load()
    {
      if(_userConfiguration != null)
        _userConfiguration.Load();
      if(_userDeviceConfiguration != null)
        _userDeviceConfiguration.Load();
    }

    /// <summary>
    /// Save the user and user device configuration file
    /// </summary>
    public void Save()
    {
      if(_userConfiguration != null)
        _userConfiguration.Save();
      if(_userDeviceConfiguration != null)
        _userDeviceConfiguration.Save();
    }

    /// <summary>
    /// Rename the config file
    /// </summary>
    /// <param name="oldName">the current user name for the config file</param>
    /// <param name="newName">new user name for the config file</param>
    /// <returns>true if successful</returns>
    public bool RenameConfigurationFile(string oldName, string newName)
    {
      string configDir = UserConfigFilePath(oldName).DirectoryName;
      var newConfigFile = GetFileInDirectory(configDir, newName + BravazaConfiguration.ConfigExtension);
      // The rename is refused when the target user file already exists. The device file target is
      // not checked, so that move can still fail.
      if (newConfigFile.Exists)
      {
        return false;
      }

      var newDeviceConfigFile = GetFileInDirectory(configDir, newName + "_device.config");

      // The two moves are not atomic; if the second one fails, the user file has already been
      // renamed.
      UserConfigFilePath(oldName).MoveTo(newConfigFile.FullName);
      UserDeviceConfigFilePath(oldName).MoveTo(newDeviceConfigFile.FullName);

      // Update the config object with the new file
      this._userConfiguration.FileName = UserConfigFilePath(newName).FullName;
      this._userDeviceConfiguration.FileName = UserDeviceConfigFilePath(newName).FullName;

      return true;
    }

    /// <summary>
    /// Upgrade configuration files V1 to V2
    /// </summary>
    private static FileInfo MoveConfigurationFiles(string userName, FileInfo userConfigFile, FileInfo oldConfigFile)
    {
      if (oldConfigFile.Exists)
      {
        // Copy user.config
        userConfigFile = oldConfigFile.CopyTo(userConfigFile.FullName, false);
        var oldUserDeviceConfig = GetFileInDirectory(oldConfigFile.Directory.FullName, userName + "_device.config");

        // Copy user_device.config
        if (oldUserDeviceConfig.Exists)
        {
          oldUserDeviceConfig.CopyTo(UserDeviceConfigFilePath(userName).FullName);
        }
        return userConfigFile;
      }
      return null;
    }

    /// <summary>
    /// Build a file directly inside the given directory from a user derived file name
    /// </summary>
    private static FileInfo GetFileInDirectory(string directory, string fileName)
    {
      // Trailing separators are removed from both sides so that "C:\\a\\" and "C:\\a" compare
      // equal; the comparison ignores case, matching Windows paths.
      var baseDir = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
      var file = new FileInfo(Path.Combine(baseDir, fileName));
      // The combined path must stay directly in baseDir, so names holding separators or ".." are
      // rejected. A rooted file name makes Path.Combine discard baseDir, and that is rejected too.
      if (file.Directory == null ||
          !string.Equals(file.Directory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseDir, StringComparison.OrdinalIgnoreCase))
      {
        throw new ArgumentException("Invalid user name for configuration file: " + fileName);
      }
      return file;
    }

    /// <summary>
    /// Extract information from an XmlNode describing a credential
    /// used to access bravaZa
    /// </summary>
    /// <param name="knownCredential">Node describing the credential</param>
    /// <returns>User credentials</returns>
    private static UserCredential CreateCredentialFromNode(IConfigurationNode knownCredential)
    {
      try
      {
        // The seed must be set before any DPAPI use, because CheckEncryptState throws without it.
        UserCredential credential = new UserCredential {ApplicationSeed = RijndaelSymmetric.ApplicationIVString};

        object username = knownCredential.GetChildByName(ProxyUsername).Value;
        credential.Username = Convert.FromBase64String((string)username);

        IConfigurationNode userPassword = knownCredential.GetChildByName(PasswordNodeName);
        credential.Password = userPassword == null ? null : Convert.FromBase64String((string)userPassword.Value);

        IConfigurationNode usageDateTime = knownCredential.GetAttributeByName(UsageAttribute);
        if (usageDateTime != null)
        {
          // Parsed with the same format it was written in, so a malformed timestamp drops the
          // whole credential through the catch.
          credential.LastUsed = DateTime.Parse((string)usageDateTime.Value, DateTimeFormat);
        }

        return credential;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Add the given configuration. (Prefixes the key if needed)
    /// </summary>
    private void AddUserDeviceConfig(string key, object value, bool overwrite)
    {
      if (String.IsNullOrEmpty(key))
      {
        throw new ArgumentNullException("key");
      }
      // A key given as "x" becomes "/x" and then "/deviceconfig/x"; "/deviceconfig/x" is left
      // unchanged.
      if (key[0] != '/') key = '/'+key;
      if (!key.StartsWith(DeviceConfPrefix, StringComparison.Ordinal))
        key = DeviceConfPrefix + key;

      if (overwrite)
      {
        _userDeviceConfiguration.SetProperty(key, value);
      }
      else
      {
        _userDeviceConfiguration.AddProperty(key, value);
      }
    }

    /// <summary>
    /// Adds user configuration
    /// </summary>
    /// <param name="key">Key of the user config</param>
    /// <param name="value">Value of the user config</param>
    /// <param name="overWrite">Indicates whether or not to overwrite existing key</param>
    private void AddUserConfig(string key, object value, bool overWrite)
    {
      if (String.IsNullOrEmpty(key))
      {
        throw new ArgumentNullException("key");
      }
      // A key given as "x" becomes "/x" and then "/userconfig/x".
      if (key[0] != '/') key = '/' + key;
      if (!key.StartsWith(UserConfPrefix, StringComparison.Ordinal))
        key = UserConfPrefix + key;

      if (overWrite)
      {
        _userConfiguration.SetProperty(key, value);
      }
      else
      {
        _userConfiguration.AddProperty(key, value);
      }
    }


  }
}

using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Bravaza.Services.Configuration
{
  /// <summary>
  /// Credentials of a user, i.e. a username / password combination. Instances of this
  /// class are not thread-safe and should not be used across application contexts.
  /// </summary>
  public class UserCredential: IComparable<UserCredential>
  {
    /// <summary>
    /// Username encrypted with DPAPI protected using <see cref="ApplicationSeed"/>.
    /// </summary>
    public byte[] Username { get; set; }

    /// <summary>
    /// Username as a base64 encoded string
    /// </summary>
    public string UsernameBase64
    {
      get
      {
        return Convert.ToBase64String(Username);
      }
    }

    /// <summary>
    /// Username as decrypted with DPAPI encryption
    /// </summary>
    public string DecryptedUsername
    {
      get
      {
        CheckEncryptState();
        if (this.Username == null)
          return null;
        try
        {
          // Unprotect fails with the wrong seed or under another Windows user, because the scope
          // is CurrentUser; that case returns null.
          var usernameBytes = ProtectedData.Unprotect(this.Username, ApplicationSeed, DataProtectionScope.CurrentUser);
          return Encoding.UTF8.GetString(usernameBytes);
        } 
        catch(CryptographicException )
        {
          // Exception is thrown when unable to decrypt, return null instead
          return null;
        }
      }
      set
      {
        // Null or empty clears the username without encrypting anything.
        if(String.IsNullOrEmpty(value))
        {
          Username = null;
          return;
        }

        CheckEncryptState();
        // We cant store the username encoded using base64 because we also need to treat the username as a file
        this.Username = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), ApplicationSeed, DataProtectionScope.CurrentUser);
      }
    }

    /// <summary>
    /// Password
    /// </summary>
    public byte[] Password { get; set; }

    /// <summary>
    /// Password as a base64 encoded string
    /// </summary>
    public string PasswordBase64
    {
      get { return Convert.ToBase64String(this.Password); }
      set { this.Password = Convert.FromBase64String(value); }
    }

    /// <summary>
    /// Password stored as secure string
    /// </summary>
    public SecureString SecurePassword
    {
      get
      {
        if (this.Password == null)
          return null;
        CheckEncryptState();
        // The password is decrypted through SecurityExtensions, not through the DPAPI seed, though
        // the seed is still checked first.
        return SecurityExtensions.DecryptSecure(this.PasswordBase64, false);
      }
      set
      {
        if(SecurityExtensions.IsNullOrEmpty(value))         
        {
          this.Password = null;
          return;
        }
        CheckEncryptState();
        PasswordBase64 = SecurityExtensions.Encrypt(value);
      }
    }

    /// <summary>
    /// Timestamp of when this credential last was used
    /// </summary>
    public DateTime? LastUsed { get; set; }

    /// <summary>
    /// Additional entropy to password
    /// </summary>
    public byte[] ApplicationSeed
    {
      private get;
      set;
    }

    /// <summary>
    /// Indicates whether or not to store the username in persistent storage
    /// </summary>
    public bool StoreUsername { get; set; }

    /// <summary>
    /// Indicates whether or not to store the password in persistent storage
    /// </summary>
    public bool StorePassword { get; set; }

    /// <summary>
    /// Indicates whether or not the username credential has been stored in persistent
    /// storage.
    /// </summary>
    /// <returns>True if the username credential has been stored, else false.</returns>
    public bool IsStored
    {
      get
      {
        // LastUsed is set only from a stored usage timestamp, so it stands for "read from the
        // credential store".
        return LastUsed != null;
      }
    }

    /// <summary>
    /// Orders the most recently used first and puts credentials with no LastUsed last. A null other
    /// throws.
    /// </summary>
    public int CompareTo(UserCredential other)
    {
      if (LastUsed == null)
      {
        return other.LastUsed == null ? 0 : 1;
      }

      return other.LastUsed == null ? -1 : -1 * LastUsed.GetValueOrDefault().CompareTo(other.LastUsed.GetValueOrDefault());
    }
    /// <summary>
    /// String representation of this object.
    /// </summary>
    public override string ToString()
    {
      // Falls back to a placeholder when there is no username or decryption fails. With no seed
      // set, CheckEncryptState throws instead.
      return DecryptedUsername ?? "<username not decrypted>";
    }

    private void CheckEncryptState()
    {
      if (ApplicationSeed == null)
      {
        throw new InvalidProgramException("Application seed not set");
      }
    }
  }
}

namespace Bravaza.Model.Properties {
    using System;
    
    
    /// <summary>
    ///   En klass med bindande resurser, etc.
    /// </summary>
    // Den här klassen har autogenererats av StronglyTypedResourceBuilder
    // klass via ett verktyg som t.ex. ResGen eller Visual Studio.
    // Om du vill lägga till eller ta bort en medlem så redigerar du .ResX-filen och kör sedan ResGen
    // igen med alternativet /str eller så bygger du om ditt VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returnerar den cachade ResourceManager-instans som används av denna klass.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Bravaza.Model.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resursuppslagningar som använder denna starkt typade resursklass.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string DropboxMissingDirectoryError {
            get {
                return ResourceManager.GetString("DropboxMissingDirectoryError", resourceCulture);
            }
        }
        
        internal static string DropboxSetEncryptedDirNameInvalidFormat {
            get {
                return ResourceManager.GetString("DropboxSetEncryptedDirNameInvalidFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad resurs av typen System.Byte[].
        /// </summary>
        internal static byte[] ZenvivikPublicKey {
            get {
                object obj = ResourceManager.GetObject("ZenvivikPublicKey", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad resurs av typen System.Byte[].
        /// </summary>
        internal static byte[] ZenvivikPublicKey2 {
            get {
                object obj = ResourceManager.GetObject("ZenvivikPublicKey2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string NewPasswdEmpty {
            get {
                return ResourceManager.GetString("NewPasswdEmpty", resourceCulture);
            }
        }
        
        internal static string NewPasswdTooShort {
            get {
                return ResourceManager.GetString("NewPasswdTooShort", resourceCulture);
            }
        }
        
        internal static string VerifyUserKeyEncryptedPathNotExist {
            get {
                return ResourceManager.GetString("VerifyUserKeyEncryptedPathNotExist", resourceCulture);
            }
        }
        
        internal static string VersionCheckDownloadDirMissing {
            get {
                return ResourceManager.GetString("VersionCheckDownloadDirMissing", resourceCulture);
            }
        }
        
        internal static string VersionCheckNoNewVersion {
            get {
                return ResourceManager.GetString("VersionCheckNoNewVersion", resourceCulture);
            }
        }
        
        internal static string VersionCheckRequestNotSupported {
            get {
                return ResourceManager.GetString("VersionCheckRequestNotSupported", resourceCulture);
            }
        }
        
        internal static string VersionCheckSecurityIssue {
            get {
                return ResourceManager.GetString("VersionCheckSecurityIssue", resourceCulture);
            }
        }
        
        internal static string WrongSecurityAnswer {
            get {
                return ResourceManager.GetString("WrongSecurityAnswer", resourceCulture);
            }
        }
    }
}

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Bravaza.Services.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    var manager = new ResourceManager("Bravaza.Services.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string EmptyPath
        {
            get { return ResourceManager.GetString("EmptyPath", resourceCulture); }
        }

        internal static string NonexistingDirectory
        {
            get { return ResourceManager.GetString("NonexistingDirectory", resourceCulture); }
        }

        internal static string ValidDirectory
        {
            get { return ResourceManager.GetString("ValidDirectory", resourceCulture); }
        }

        internal static string InvalidEmail
        {
            get { return ResourceManager.GetString("InvalidEmail", resourceCulture); }
        }

        internal static string ValidationGuidRegExp
        {
            get { return ResourceManager.GetString("ValidationGuidRegExp", resourceCulture); }
        }

        internal static string NameInUse
        {
            get { return ResourceManager.GetString("NameInUse", resourceCulture); }
        }

        internal static string RequiredField
        {
            get { return ResourceManager.GetString("RequiredField", resourceCulture); }
        }

        internal static string MustBeNumeric
        {
            get { return ResourceManager.GetString("MustBeNumeric", resourceCulture); }
        }

        internal static string FieldNoLongerThan
        {
            get { return ResourceManager.GetString("FieldNoLongerThan", resourceCulture); }
        }

        internal static string FieldMustBeXChars
        {
            get { return ResourceManager.GetString("FieldMustBeXChars", resourceCulture); }
        }
    }
}

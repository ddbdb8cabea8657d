/*
 * Fixed analytics categories, exposed as static CategoryImpl values that carry only a name. Key
 * stays null, so under CategoryImpl.Equals they match only categories whose Key is also null. The
 * protected constructor lets only subclasses build instances.
 */
using Bravaza.Services.Analytics;

namespace Bravaza.Model
{
    public abstract class ApplicationCategories
    {
        protected ApplicationCategories()
        {
        }

        public static readonly IAnalyticsCategory Sharing = new CategoryImpl("sharing");
        public static readonly IAnalyticsCategory Startup = new CategoryImpl("startup");
        public static readonly IAnalyticsCategory Filesystem = new CategoryImpl("filesystem");
        public static readonly IAnalyticsCategory User = new CategoryImpl("user");
        public static readonly IAnalyticsCategory Synchronization = new CategoryImpl("synchronization");
    }
}

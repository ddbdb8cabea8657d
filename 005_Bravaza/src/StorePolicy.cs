/*
 * Access policy that grants a set of read or write permissions to a user, contact or category
 * identified by guid.
 */
using System;
using System.Collections.ObjectModel;

namespace Bravaza
{
    public enum StorePermission
    {
        Read,
        Write
    }

    public enum StorePolicyType
    {
        User,
        Contact,
        Category
    }

    public class StorePolicy
    {
        //Used by serializing.
        [Obsolete("Only for use by XmlSerializer")]
        private StorePolicy() : this(StorePolicyType.User, null, null)
        {
        }

        /// <summary>
        /// Stores the caller's permissions collection reference, so later changes the caller makes
        /// to that collection show up in the policy.
        /// </summary>
        public StorePolicy(StorePolicyType policyType, string objectGuid, Collection<StorePermission> permissions)
        {
            PolicyType = policyType;
            ObjectGuid = objectGuid;
            Permissions = permissions;
        }

        public StorePolicyType PolicyType { get; set; }
        public string ObjectGuid { get; set; }
        public Collection<StorePermission> Permissions { get; set; }
    }
}

/*
 * Serializable record of a store participant: secret byte arrays, a property dictionary, a guid,
 * and whether the user is owner or partaker. The dictionary is marked XmlIgnore, so XML
 * serialization goes through PropertyArray instead. PropertyArray flattens the dictionary into
 * key-value string pairs and rebuilds it from them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Bravaza.Common;

namespace Bravaza
{
    public class StoreUser
    {
        //Used by serializing.
        [Obsolete("Only for use by XmlSerializer")]
        private StoreUser() : this(null, null, null, StoreUserType.Owner)
        {
        }

        public StoreUser(byte[][] secrets, Dictionary<string, string> properties, BravazaGuid storeUserGuid, StoreUserType userType)
        {
            Secrets = secrets;
            Properties = properties;
            StoreUserGuid = storeUserGuid;
            UserType = userType;
        }

        public byte[][] Secrets { get; set; }

        [XmlIgnore]
        public Dictionary<string, string> Properties { get; set; }

        public string[][] PropertyArray
        {
            get
            {
                // Returns null rather than an empty array when there are no properties.
                if (Properties == null || Properties.Count == 0)
                    return null;

                // Each entry becomes a two-element array; a dictionary holding key a with value 1
                // yields [[a, 1]].
                var propertyArray = new string[Properties.Count][];
                int count = 0;

                foreach (var pair in Properties)
                {
                    propertyArray[count] = new string[2];
                    propertyArray[count][0] = pair.Key;
                    propertyArray[count][1] = pair.Value;
                    count++;
                }
                return propertyArray;
            }
            set
            {
                // Reuses the existing dictionary after clearing it, so assigning replaces every
                // property. A duplicate key in the input makes Add throw.
                if (Properties == null)
                    Properties = new Dictionary<string, string>();
                else
                    Properties.Clear();

                foreach (var propertyItem in value)
                {
                    Properties.Add(propertyItem[0], propertyItem[1]);
                }
            }
        }

        public BravazaGuid StoreUserGuid { get; set; }
        public StoreUserType UserType { get; set; }
    }
}

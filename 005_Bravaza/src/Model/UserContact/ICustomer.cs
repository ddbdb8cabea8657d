using System.Collections.Generic;

namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// This interface represents a customer.
    /// </summary>
	public interface ICustomer
	{
        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <value>
        /// The users.
        /// </value>
        List<IUser> Users { get; }

        /// <summary>
        /// Gets the primary user.
        /// </summary>
        /// <value>
        /// The primary user.
        /// </value>
        IUser PrimaryUser { get; }

        /// <summary>
        /// Gets the primary user GUID.
        /// </summary>
        /// <value>
        /// The primary user GUID.
        /// </value>
        string PrimaryUserGuid { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the street1.
        /// </summary>
        /// <value>
        /// The street1.
        /// </value>
        string Street1 { get; }

        /// <summary>
        /// Gets the street2.
        /// </summary>
        /// <value>
        /// The street2.
        /// </value>
        string Street2 { get; }

        /// <summary>
        /// Gets the postal code.
        /// </summary>
        /// <value>
        /// The postal code.
        /// </value>
        string PostalCode { get; }

        /// <summary>
        /// Gets the postal city.
        /// </summary>
        /// <value>
        /// The postal city.
        /// </value>
        string PostalCity{ get; }
        
        /// <summary>
        /// Gets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        string Country{ get; }
	}
}

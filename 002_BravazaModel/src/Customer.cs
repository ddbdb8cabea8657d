using System.Collections.Generic;
using System.Linq;
using Bravaza.Model.UserContact;

namespace Bravaza.Model
{
    /// <summary>
    /// A customer of the user service as CheckAndResolveCustomer hands it back; CreateUser passes
    /// it on to the server. The service gives no address, so those parts are null.
    /// </summary>
    public class Customer : ICustomer
    {
        internal Customer(Providers.UserService.Customer wsCustomer)
        {
            WsCustomer = wsCustomer;
            Users = (wsCustomer.users ?? new Providers.UserService.User[0]).Select(u => (IUser)new User(u)).ToList();
        }

        public List<IUser> Users { get; private set; }

        public IUser PrimaryUser
        {
            get { return Users.FirstOrDefault(u => u.Guid.ToString() == PrimaryUserGuid); }
        }

        public string PrimaryUserGuid
        {
            get { return WsCustomer.primaryUserGuid; }
        }

        public string Name
        {
            get { return WsCustomer.name; }
        }

        public string Street1 { get; private set; }

        public string Street2 { get; private set; }

        public string PostalCode { get; private set; }

        public string PostalCity { get; private set; }

        public string Country { get; private set; }

        internal Providers.UserService.Customer WsCustomer { get; private set; }
    }
}

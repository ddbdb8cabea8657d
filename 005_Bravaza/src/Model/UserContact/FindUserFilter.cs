/*
 * Search criteria for finding users by name, email or postal address; PostalCode is an int, so an
 * unset filter holds 0.
 */
namespace Bravaza.Model.UserContact
{
    public class FindUserFilter
    {
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public int PostalCode { get; set; }
        public string PostalCity { get; set; }
        public string Country { get; set; }
    }
}

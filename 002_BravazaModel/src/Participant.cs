/*
 * Pairs a user with a role behind IParticipant. Both values are fixed in the constructor and
 * returned as given, with no null checks.
 */
using Bravaza.Model.UserContact;

namespace Bravaza.Model
{
     public class Participant : IParticipant
    {
        private readonly Bravaza.Model.UserContact.IUser _user;
        private readonly Bravaza.Model.UserContact.Role _role;

        public Participant(IUser user, Role role)
        {
            this._user = user;
            this._role = role;
        }

        public IUser User
        {
            get
            {
                return _user;
            }
        }

        public Role Role
        {
            get
            {
                return _role;
            }
        }
    }
}

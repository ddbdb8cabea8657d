using Bravaza.Model.UserContact;

namespace ZenneRo.ViewModels
{
    /// <summary>
    /// One known user in the remove-users dialog. A checked user is one to remove.
    /// </summary>
    public class RemoveUserVM
    {
        public RemoveUserVM(IUser user)
        {
            User = user;
        }

        public bool IsSelected { get; set; }

        public IUser User { get; private set; }
    }
}

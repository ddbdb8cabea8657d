namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Participant in a secure folder. 
    /// Has a user reference and a role.
    /// </summary>
	public interface IParticipant
	{
		/// <summary>
		/// Role tells an Owner from a NonOwner of the folder.
		/// </summary>
		IUser User { get; }
		Role Role { get; }
	}
}

namespace Bravaza.Model.UserContact
{
    /// <summary>
    /// Role of a participant of a secure folder
    /// </summary>
	public enum Role
	{
        /// <summary>
        /// Owner of secure folder
        /// </summary>
		Owner = 0,

        /// <summary>
        /// Not owner of secure folder
        /// </summary>
		NonOwner = 1
	}
}

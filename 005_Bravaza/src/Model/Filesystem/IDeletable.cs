namespace Bravaza.Model.Filesystem
{
    /// <summary>
    /// Base of IShareable, so every shareable file or folder can be deleted by its internal name.
    /// </summary>
    public interface IDeletable
    {
        /// <summary>
        /// A name that other processes wishing to delete the descriptor later need while that descriptor is alive. If this is a FileItem its internalName is also added to Path to prevent duplicate filenames.
        /// </summary>
        string InternalName { get; }

        /// <summary>
        /// Delete the item
        /// </summary>
        /// <param name="groupEventGuid">call has been triggered internally and logging must do no-op</param>
        void Delete(string groupEventGuid);
    }
}

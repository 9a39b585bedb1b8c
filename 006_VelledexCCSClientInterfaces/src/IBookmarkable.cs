namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    /// <summary>
    /// Implemented by the UID layout types that can return their whole subtree as a JSON snapshot.
    /// </summary>
    public interface IBookmarkable
    {
        /// <summary>
        /// Returns a complete UID tree with dynamic data snapshots corresponding to all the children of the node at the given path.
        /// Recommended to be called on the UIDContainer, UIDTreeLayout, UIDWhiteboard node only.
        /// </summary>
        /// <returns>JSON tree</returns>
        SingleResult<string> GetBookmark();
    }
}

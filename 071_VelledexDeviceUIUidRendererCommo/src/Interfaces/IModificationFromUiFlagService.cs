namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface for ModificationFromUiFlagService.
    /// </summary>
    public interface IModificationFromUiFlagService
    {
        /// <summary>
        /// Returns a value indicating whether a UI initiated modification of a value node is in progress.
        /// </summary>
        /// <returns>UI initiated modification of a value node is in progress.</returns>
        bool IsBeingModified();

        /// <summary>
        /// Sets the modification flag.
        /// </summary>
        /// <param name="isBeingModified">If true, then UI initiated modification of a value node is in progress.</param>
        void SetModificationFlag(bool isBeingModified);
    }
}

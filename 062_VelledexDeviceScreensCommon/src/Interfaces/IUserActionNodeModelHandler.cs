namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// IUserActionNodeModelHandler
    /// </summary>
    public interface IUserActionNodeModelHandler : ILockableNodeModelHandler
    {
        #region Methods

        /// <summary>
        /// IsLockedAndReadyForEdit
        /// </summary>
        /// <returns>
        ///  Return True if Handler is locked and Ready for Edit. Return False otherwise.
        /// </returns>
        bool IsLockedAndReadyForEdit();

        #endregion
    }
}

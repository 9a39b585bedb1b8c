namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// An item that takes an error state.
    /// </summary>
    public interface IErrorHandling
    {
        /// <summary>
        /// Sets the item's error state and, when <paramref name="willNotify"/> is set, tells its error callback.
        /// </summary>
        void SetErrorState(ErrorState errorState, bool willNotify = true);
    }
}

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Status;
    using System;
    using System.Threading.Tasks;
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// User's interface of the renderer engine to launch, close, refresh
    /// and revert the edit changes.
    /// </summary>
    public interface IUidRenderer : IDisposable
    {
        /// <summary>
        /// This initialization calls will present the data into the view.
        /// </summary>
        Task<Status> InitializeAsync();

        /// <summary>
        /// This method checks if the edit window can be closed. Any errors are reported if the
        /// returned flag is false.
        /// </summary>
        bool CanClose();

        /// <summary>
        /// A hook for the user to refresh the current values being shown.
        /// </summary>
        void Refresh();

        /// <summary>
        /// This method will surrender the current edits and revert to the cache.
        /// </summary>
        void Revert();

        /// <summary>
        /// Runs before initialization to prepare the renderer.
        /// </summary>
        void PreProcess();

        /// <summary>
        /// The async call back to start the revert and close process.
        /// </summary>
        IAsyncResult BeginClose(AsyncCallback callback, object state);

        /// <summary>
        /// The end of the async call back.
        /// </summary>
        Status EndClose(IAsyncResult ar);
    }
}

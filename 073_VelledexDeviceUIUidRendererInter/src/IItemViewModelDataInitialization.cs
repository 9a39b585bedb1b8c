namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Status;
    using System.Threading.Tasks;
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// This interface handles for initialization.
    /// </summary>
    public interface IItemViewModelDataInitialization
    {
        /// <summary>
        /// This is used to initialize the data for each parameter. Takes care data subscription.
        /// </summary>
        Task<Status> InitializeDataAsync();
    }
}

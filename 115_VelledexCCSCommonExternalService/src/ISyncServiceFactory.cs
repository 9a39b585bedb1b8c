using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// This is a interface class of a sync service factory
    /// </summary>
    public interface ISyncServiceFactory
    {
        /// <summary>
        /// Creates an instance of the sync service.
        /// </summary>
        /// <param name="view">IView Data interface.</param>
        /// <returns>An instance of the sync service.</returns>
        ISyncService CreateSyncService(IView view);
    }
}

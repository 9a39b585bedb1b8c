using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector
{
    /// <summary>
    /// Workspace storage factory.
    /// </summary>
    public interface IWorkspaceStorageFactory
    {
        /// <summary>
        /// Creates a workspace storage object.
        /// </summary>
        /// <param name="dataItemFactory">Data item factory.</param>
        /// <returns>IWorkspaceStorage</returns>
        IWorkspaceStorage CreateWorkspaceStorage(IDataItemFactory dataItemFactory);

        /// <summary>
        /// Creates a local workspace storage object, which is an object used to
        /// store data temporarily, and only commit to real data storages in bath,
        /// for the sake of performance.
        /// </summary>
        /// <param name="dataItemFactory">Data item factory.</param>
        /// <param name="eddService">The EDD service.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="syncService">The sync service.</param>
        /// <returns>IWorkspaceStorage</returns>
        ILocalWorkspaceStorage CreateLocalWorkspaceStorage(IDataItemFactory dataItemFactory, IEddService eddService, ILogger logger, ISyncService syncService);
    }
}

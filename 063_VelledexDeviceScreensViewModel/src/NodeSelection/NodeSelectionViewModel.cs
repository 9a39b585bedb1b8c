using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Viwe model for the <see cref="INodeSelectionListView"/>
    /// </summary>
    public abstract class NodeSelectionViewModel : BaseViewModel, INodeDataInitializerViewModel
    {
        /// <summary>
        /// Provider for loading and enhancing node information
        /// </summary>
        protected readonly INodeSelectionListProvider NodeSelectionProvider;

        /// <summary>
        /// Service for getting continues information about the connection status
        /// </summary>
        protected readonly IDeviceConnectionStatusServiceAdministrator DeviceConnectionStatusServiceAdministrator;

        /// <summary>
        /// Flag if this view model is initialized
        /// </summary>
        protected bool IsInitialized;

        /// <exception cref="ArgumentNullException"></exception>
        public NodeSelectionViewModel(INodeSelectionListProvider nodeSelectionProvider, ILogger logger, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator)
            : base(logger)
        {
            // Both providers are checked here so derived view models can use them without null
            // checks; a missing one fails construction at once.
            this.NodeSelectionProvider = nodeSelectionProvider ?? throw new ArgumentNullException(nameof(nodeSelectionProvider));
            // The status service is required even though this base never calls it; derived classes
            // rely on it being set.
            this.DeviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator ?? throw new ArgumentNullException(nameof(deviceConnectionStatusServiceAdministrator));
        }

        /// <summary>
        /// Gets all needed information
        /// </summary>
        public abstract Task<CCS.Common.Status.Status> InitializeDataAsync();

        #region IDisposable

        /// <summary>
        /// Set on the first dispose so that repeated calls to Dispose do nothing further.
        /// </summary>
        private bool disposedValue;

        /// <inheritdoc/>
        public void Dispose()
        {
            // Always passes true, so overrides can treat every call through this method as an
            // explicit dispose.
            Dispose(disposing: true);
        }

        /// <summary>
        /// Tidy up actions
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Overrides should call this base method and check the flag themselves; the base does
            // no other cleanup.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        #endregion
    }
}

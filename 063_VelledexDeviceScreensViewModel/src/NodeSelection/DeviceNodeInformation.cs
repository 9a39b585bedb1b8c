/*
 * Supplies the view for a fieldbus device node: the injected device handler serves as the node
 * model handler, and the view is read from it once, after its node details are updated, and then
 * cached.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Implementation of <see cref="INodeInformation"/> for devices in a fieldbus
    /// </summary>
    public class DeviceNodeInformation : NodeInformation
    {
        /// <summary>
        /// Returned by GetNodeModelHandler, so the base NodeModelHandler property yields this same
        /// handler.
        /// </summary>
        private readonly IDeviceNodeModelHandler DeviceNodeModelHandler;

        /// <exception cref="ArgumentNullException"></exception>
        public DeviceNodeInformation(SystemId systemId, string label, ViewDataSource viewDataSource, IDeviceNodeModelHandler deviceNodeModelHandler) :
            base(systemId, label, viewDataSource)
        {
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelHandler));
            }

            this.DeviceNodeModelHandler = deviceNodeModelHandler;
        }

        /// <inheritdoc/>
        protected override async Task<IView> GetNodeView()
        {
            // Only the first call builds the view; later calls return the cached one until Dispose
            // clears it.
            if (base._view == null)
            {
                var nodeDetails = NodeModelHandler.NodeDetails;
                nodeDetails.NodeViewDataSource = this.ViewDataSource;
                // Awaited before DeviceView is read, with the details now carrying this node's
                // data source.
                await this.DeviceNodeModelHandler.UpdateNodeDetailsAsync(nodeDetails);
                _view = NodeModelHandler.DeviceView;
            }

            return _view;
        }

        /// <inheritdoc/>
        protected override INodeModelHandler GetNodeModelHandler() => this.DeviceNodeModelHandler;
    }
}

/*
 * Wraps a historic node's system id, label and view data source, and supplies its view from a node
 * model handler. While the base class's cached _view is null, GetNodeView awaits the handler's
 * InitializeDataAsync and then caches the handler's DeviceView. Once a view is cached, later calls
 * return it without touching the handler again.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Historic information wrapper for device connection
    /// </summary>
    public class HistoricNodeInformation : NodeInformation
    {
        /// <summary>
        /// Required: the constructor rejects null, so the view and handler overrides use it without
        /// null checks.
        /// </summary>
        private readonly INodeModelHandler _nodeModelHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        public HistoricNodeInformation(SystemId systemId, string label, INodeModelHandler deviceNodeModelHandler, ViewDataSource viewDataSource)
                    : base(systemId, label, viewDataSource)
        {
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelHandler));
            }
            _nodeModelHandler = deviceNodeModelHandler;
        }

        /// <summary>
        /// Gets the view for the historic entry
        /// </summary>
        /// <returns></returns>
        protected override async Task<IView> GetNodeView()
        {
            if (_view == null) 
            {
                // DeviceView is read only after this initialization has completed.
                await _nodeModelHandler.InitializeDataAsync();
                _view = _nodeModelHandler.DeviceView;
            }

            return _view;
        }

        /// <summary>
        /// Gets the node model handler
        /// </summary>
        /// <returns></returns>
        protected override INodeModelHandler GetNodeModelHandler()
        {
            // Returns the same handler instance that was passed to the constructor.
            return _nodeModelHandler;
        }
    }
}

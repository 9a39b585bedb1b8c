namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;

    /// <summary>
    /// Selected Node Information model
    /// </summary>
    ///  <seealso cref="Velledex.DeviceScreens.Common.Interfaces.ISelectedNodeInformation" />
    public class SelectedNodeInformation : ISelectedNodeInformation
    {
        /// <summary>
        /// Node Model Handler
        /// </summary>
        private INodeModelHandler nodeModelHandler = default;

        /// <summary>
        /// Gets or sets the selected node Information.
        /// </summary>
        /// <value>The selected node information.</value>
        private INodeInformation selectedNode = default;

        /// <summary>
        /// Gets or sets the device node model handler.
        /// </summary>
        /// <value>The device node model handler.</value>
        public INodeModelHandler DeviceNodeModelHandler
        {
            // Holds no logic; whatever handler the caller assigns, including null, is returned
            // unchanged.
            get
            {
                return this.nodeModelHandler;
            }

            set
            {
                this.nodeModelHandler = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected node Information.
        /// </summary>
        /// <value>The selected node information.</value>
        public INodeInformation SelectedNode
        {
            get
            {
                return this.selectedNode;
            }

            // No check is made that the selected node matches DeviceNodeModelHandler; callers must
            // keep the two consistent.
            set
            {
                this.selectedNode = value;
            }
        }

        /// <summary>
        /// Gets or sets the navigation path of the root item whose tree shows the selected node.
        /// </summary>
        public string NavigationItemPath { get; set; }

        /// <summary>
        /// Gets or sets the details of the device the selected node belongs to.
        /// </summary>
        public INodeDetails Device { get; set; }
    }
}

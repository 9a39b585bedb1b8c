using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Pairs the selected node with the handler of the device it belongs to.
    /// </summary>
    public interface ISelectedNodeInformation
    {
        INodeModelHandler DeviceNodeModelHandler { get; set; }

        INodeInformation SelectedNode { get; set; }

        /// <summary>
        /// Gets or sets the navigation path of the root item whose tree shows the selected node.
        /// </summary>
        string NavigationItemPath { get; set; }

        /// <summary>
        /// Gets or sets the details of the device the selected node belongs to.
        /// </summary>
        INodeDetails Device { get; set; }
    }
}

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
    }
}

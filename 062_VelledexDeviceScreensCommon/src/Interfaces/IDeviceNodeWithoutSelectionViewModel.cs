using System;
using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used for displaying the device details
    /// without a device selection
    /// </summary>
    public interface IDeviceNodeWithoutSelectionViewModel : INodeDataInitializerViewModel, IDisposable
    {
        /// <summary>
        /// Gets the selected node information
        /// </summary>
        INodeInformation SelectedDeviceModel { get; }

        /// <summary>
        /// Gets the node model handler.
        /// </summary>
        INodeModelHandler DeviceNodeModelHandler { get; }

        /// <summary>
        /// Gets or sets node information list
        /// </summary>
        List<INodeInformation> NodeInformationList { get; set; }
    }
}

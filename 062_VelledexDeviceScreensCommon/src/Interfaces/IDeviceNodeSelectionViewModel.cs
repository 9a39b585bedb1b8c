using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used for device selection and displaying the device
    /// details for the selected device
    /// </summary>
    public interface IDeviceNodeSelectionViewModel : INodeDataInitializerViewModel, IDisposable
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

        /// <summary>
        /// Device selection change call back
        /// </summary>
        IDeviceNodeSelectionCallback DeviceNodeSelectionCallback { get; set; }

        /// <summary>
        /// To get current node information
        /// </summary>
        INodeInformation GetCurrentNodeInformation();

        /// <summary>
        /// Revert to last selected node.
        /// </summary>
        void RevertToLastSelectedNode();

        /// <summary>
        /// Refresh the selection list.
        /// </summary>
        /// <param name="refresh">Refresh or not</param>
        void RefreshSelectionList(bool refresh);

        /// <summary>
        /// Set online node for system switch
        /// </summary>
        void SetOnlineNodeForSwitch(string selectedLabel, SystemId sysId);

        /// <summary>
        /// Get or set device selection enabled.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}

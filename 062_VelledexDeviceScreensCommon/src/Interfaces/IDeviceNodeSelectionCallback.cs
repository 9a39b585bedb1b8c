using Velledex.DeviceScreens.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Callback to notify view models about on selection change
    /// </summary>
    public interface IDeviceNodeSelectionCallback
    {
        /// <summary>
        /// Refresh to update the left navigation tree for configure
        /// </summary>
        Task RefreshConfigureNavigationTreeAsync(ISelectedNodeInformation nodeView);

        /// <summary>
        /// Refresh to update the left navigation tree for configure
        /// </summary>
        Task RefreshOfflineConfigureNavigationTreeAsync(ISelectedNodeInformation nodeView);

        /// <summary>
        /// Refresh to update the left navigation tree for process variable
        /// </summary>
        /// <param name="nodeInformation">selected node information</param>
        Task RefreshProcessVariableNavigationTreeAsync(ISelectedNodeInformation nodeInformation);

        /// <summary>
        /// Refresh to update the left navigation tree for diagnostic
        /// </summary>
        /// <param name="nodeInformation">selected node information</param>
        Task RefreshDiagnosticsNavigationTreeAsync(ISelectedNodeInformation nodeInformation);

        /// <summary>
        /// Refresh to update the left navigation tree for maintenance
        /// </summary>
        /// <param name="nodeInformation">selected node information</param>
        Task RefreshMaintenanceNavigationTreeAsync(ISelectedNodeInformation nodeInformation);

        /// <summary>
        /// Devices content area for messages
        /// </summary>
        void DisplayMessage(IPopUpMessage message);

        /// <summary>
        /// To close device screen
        /// </summary>
        void CloseDeviceScreen();
    }
}

/*
 * Decides how a device screen reacts to its node's state and the device connection.
 * RefreshSelectedPageAsync changes AmsDevice.SelectedPage when the node is SIS locked. For screen
 * types other than the five it excludes, it also probes the connection, and on failure it warns
 * the user and moves off pages that depend on the device. ProcessScreenLauncherAsync checks the
 * screen type, then the view data source, then historic data and connection status, and returns
 * true only for Online sources or its final branch, which replaces AmsDevice with
 * DeviceModelProvider.
 */
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.Utilities.Common;

using System;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Represents a DD Screen
    /// </summary>
    public partial class DeviceScreen : ScreenLauncher, Velledex.DeviceScreens.Interfaces.IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// Re-checks the device connection and moves the screen to a safe page when the device cannot be contacted
        /// </summary>
        /// <param name="nodeDetails"></param>
        /// <returns></returns>
        private async Task RefreshSelectedPageAsync(INodeDetails nodeDetails)
        {
            // A SIS-locked node gets Configure on Dtm screens and Overview otherwise, and this
            // happens before any connection check.
            if (nodeDetails.IsSisLocked)
            {
                AmsDevice.SelectedPage = AmsDevice.GetDeviceScreenType() == DeviceScreenType.Dtm ? Page.Configure : Page.Overview;
            }

            // These five screen types skip the connection probe, so the SIS-lock override above is
            // the only page change they can get.
            if (AmsDevice.GetDeviceScreenType() == DeviceScreenType.Dtm
                || AmsDevice.GetDeviceScreenType() == DeviceScreenType.TextDevice
                || AmsDevice.GetDeviceScreenType() == DeviceScreenType.Fdi
                || AmsDevice.GetDeviceScreenType() == DeviceScreenType.FdiPackage
                || AmsDevice.GetDeviceScreenType() == DeviceScreenType.Wireless)
            {
                return;
            }

            var status = await DeviceConnectionProvider.GetDeviceConnectionStatus(ScreenNodeDetails, true);
            // Any status other than Communicating counts as a failure.
            if (status == AmsDeviceConnectionStatus.Communicating)
            {
                return;
            }

            PromptMessage(DeviceScreenResource.FailedToContactDevice, DeviceScreenResource.DeviceAccessTitle, PopUpMessageButton.YesNo, PopoUpMessageSeverity.Warning, null, null, false);
            // Only Diagnostics, None and Alerts fall back to Overview; any other selected page
            // stays after the warning.
            if (AmsDevice.SelectedPage == Page.Diagnostics || AmsDevice.SelectedPage == Page.None || AmsDevice.SelectedPage == Page.Alerts)
            {
                AmsDevice.SelectedPage = Page.Overview;
            }
        }

        /// <summary>
        /// Deal with the interaction steps when a DDUI screen launch is requested - using options and stored states
        /// </summary>
        /// <param name="nodeDetails"></param>
        /// <returns></returns>
        public async Task<bool> ProcessScreenLauncherAsync(INodeDetails nodeDetails)
        {
            DeviceScreenType deviceScreenType = AmsDevice.GetDeviceScreenType();
            // Fdi, FdiPackage and Wireless screens return false before the node's data source is
            // read, as do TextDevice screens just below.
            if (deviceScreenType == DeviceScreenType.Fdi || deviceScreenType == DeviceScreenType.FdiPackage || deviceScreenType == DeviceScreenType.Wireless)
            {
                return false;
            }

            if (deviceScreenType == DeviceScreenType.TextDevice)
            {
                return false;
            }

            ViewDataSource viewDataSource = nodeDetails.NodeViewDataSource;

            // Online sources return true without probing the connection or reading historic data.
            if (viewDataSource == ViewDataSource.Online)
            {
                return true;
            }

            if (viewDataSource == ViewDataSource.DeviceToolAndDeviceMemory || viewDataSource == ViewDataSource.DeviceAndDeviceMemory || viewDataSource == ViewDataSource.DeviceMemory)
            {
                return false;
            }

            var nodeInformationList = NodeInformationCalculator.GetHistoricSelectionNodeInformationList(nodeDetails, NodeModelHandlerFactory);

            bool hasTypicalData = nodeInformationList.Count > 0;
            var status = await DeviceConnectionProvider.GetDeviceConnectionStatus(ScreenNodeDetails, true);
            // For example, a node that is neither SIS locked nor high latency and is communicating
            // returns false even with no historic data.
            if (!nodeDetails.IsSisLocked && !nodeDetails.IsHighLatency && status == AmsDeviceConnectionStatus.Communicating)
            {
                return false;
            }

            // This point is reached only when the node is SIS locked, high latency or not
            // communicating; if historic data exists, it returns false without a prompt.
            if (hasTypicalData)
            {
                return false;
            }

            // A SIS-locked or high-latency node that is communicating and has no historic data
            // reaches the swap below with no warning.
            if (status != AmsDeviceConnectionStatus.Communicating)
            {
                PromptMessage(DeviceScreenResource.FailedToContactDevice, DeviceScreenResource.DeviceAccessTitle, PopUpMessageButton.YesNo, PopoUpMessageSeverity.Warning, null, null, false);
            }

            // From here on, GetDeviceScreenType and SelectedPage read from DeviceModelProvider.
            AmsDevice = DeviceModelProvider;
            return true;
        }
    }
}

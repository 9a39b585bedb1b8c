using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Callback to notify view models about compare node selection change
    /// </summary>
    public interface ICompareNodeSelectionCallback
    {
        /// <summary>
        /// Refresh to update the compare navigation tree
        /// </summary>
        /// <param name="nodeInformations">selected node informations</param>
        Task RefreshCompareNavigationTreeAsync(List<ISelectedNodeInformation> nodeInformations);

        /// <summary>
        /// Devices content area for messages
        /// </summary>
        void DisplayMessage(IPopUpMessage message);
    }
}

using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Updates root items when a device or compare node is selected, and reports the display area
    /// currently in use.
    /// </summary>
    public interface IRootNavigationItemViewModelUpdater : System.IDisposable, IDeviceNodeSelectionCallback, ICompareNodeSelectionCallback
    {
        /// <summary>
        /// Returns the DisplayArea currently selected by user for the given TopLevelMenu
        /// </summary>
        /// <param name="menu">Menutype</param>
        /// <returns>Returns the DisplayArea Viewmodelinterface with the user selection</returns>
        IDisplayAreaViewModel GetCurrentlySelectedDisplayArea(DeviceMenu menu);
    }
}

#region Using Directives

using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    /// <summary>
    /// Compare uses the classic screen's five menus and flags, and the compare menu. Changing one of
    /// them does not change the other.
    /// </summary>
    public class CompareDeviceRule : DeviceTypeRule
    {
        /// <summary>
        /// The order of the list is kept as written. Callers get a fresh list each time.
        /// </summary>
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>
                   {
                       DeviceMenu.TransmitterInfo, DeviceMenu.Calibration,
                       DeviceMenu.DeviceDiagnostics, DeviceMenu.HartConfiguration,
                       DeviceMenu.DeviceConfig, DeviceMenu.Compare
                   };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }

        public override bool CanDisplayESignature()
        {
            return true;
        }
    }
}

using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    /// <summary>
    /// Bulk edit shows the CCS configuration, bulk-edit and bulk-transfer menus, with the action button visible.
    /// </summary>
    public class BulkEditDeviceRule : DeviceTypeRule
    {
        /// <summary>
        /// Returns a new list per call, so callers may modify it without affecting other callers.
        /// </summary>
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>
                   {
                       DeviceMenu.CCSDeviceConfiguration, DeviceMenu.BulkEdit, DeviceMenu.ConfigureForBulkTransfer
                   };
        }

        public override bool IsActionButtonVisible()
        {
            return true;
        }
    }
}

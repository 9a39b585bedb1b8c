/*
 * Gives the conventional screen the same two menus as DefaultDeviceRule. Unlike that rule, it
 * shows the action button and allows e-signature display.
 */
#region Using Directives

using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class ConventionalDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>
                   {
                       DeviceMenu.Calibration, DeviceMenu.DeviceConfig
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

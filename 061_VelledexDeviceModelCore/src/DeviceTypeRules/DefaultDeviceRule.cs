/*
 * DeviceTypeRuleFactory returns this rule for any screen type without its own case. It shows only
 * calibration and device configuration, hides the action button and keeps the base e-signature
 * default of false.
 */
#region Using Directives

using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class DefaultDeviceRule : DeviceTypeRule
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
            return false;
        }
    }
}

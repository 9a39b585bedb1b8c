/*
 * Gives the configurator screen the classic screen's first four menus, without DeviceConfig. It
 * shows the action button and turns e-signature display on, overriding the base class default.
 */
#region Using Directives

using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class ConfiguratorDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>
                   {
                       DeviceMenu.TransmitterInfo, DeviceMenu.Calibration,
                       DeviceMenu.DeviceDiagnostics, DeviceMenu.HartConfiguration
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

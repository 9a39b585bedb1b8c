/*
 * Supplies the classic screen's rules: the five menus listed below and a visible action button. It
 * also turns e-signature display on, overriding the base class default of false.
 */
#region Using Directives

using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

#endregion


namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class ClassicDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            // A new list is built on each call, so a caller can change the returned list without
            // affecting later calls.
            return new List<DeviceMenu>
                   {
                       DeviceMenu.TransmitterInfo, DeviceMenu.Calibration,
                       DeviceMenu.DeviceDiagnostics, DeviceMenu.HartConfiguration,
                       DeviceMenu.DeviceConfig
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

/*
 * Limits the diagnostics screen to a single menu, device diagnostics. It keeps the action button
 * visible and turns e-signature display on, overriding the base class default.
 */
#region Using Directives
using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;
#endregion

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public class DiagnosticsDeviceRule : DeviceTypeRule
    {
        public override List<DeviceMenu> GetMenus()
        {
            return new List<DeviceMenu>
                   {
                      DeviceMenu.DeviceDiagnostics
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

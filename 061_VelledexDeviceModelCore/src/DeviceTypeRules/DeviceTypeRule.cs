/*
 * Base for the screen-type rules: each subclass must give its menus and action-button visibility,
 * while e-signature display stays off unless overridden.
 */
using System.Collections.Generic;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceTypeRules
{
    public abstract class DeviceTypeRule : IDeviceTypeRule
    {
        public abstract List<DeviceMenu> GetMenus();
       public abstract bool IsActionButtonVisible();

        public virtual bool CanDisplayESignature()
        {
            return false;
        }
    }
}

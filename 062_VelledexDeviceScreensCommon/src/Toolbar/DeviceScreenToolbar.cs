/*
 * Abstract base for device screen toolbars that holds a list of toolbar items, which subclasses
 * fill through the protected field.
 */
using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Toolbar
{
    public abstract class DeviceScreenToolbar : IDeviceScreenToolbar
    {
        protected List<IDeviceScreenToolbarItem> Items;

        protected DeviceScreenToolbar()
        {
            Items = new List<IDeviceScreenToolbarItem>();
        }

        public List<IDeviceScreenToolbarItem> GetItems()
        {
            // Returns the same list instance, not a copy.
            return Items;
        }
    }
}

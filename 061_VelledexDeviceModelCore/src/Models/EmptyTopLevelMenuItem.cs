/*
 * Represents a top-level menu item that has only a menu, label and browse path, with the help text
 * fixed to empty.
 */
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Models
{
    public class EmptyTopLevelMenuItem : TopLevelMenuItem
    {
        public EmptyTopLevelMenuItem(DeviceMenu name, string label, string browsePath) :
            base(name,label, browsePath, "")
        {
        }
    }
}

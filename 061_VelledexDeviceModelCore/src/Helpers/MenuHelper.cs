/*
 * Static helpers that turn menu enums into layout styles and display text. GetLayout maps each
 * menu source type to the layout style of the same name. GetEddlMenu redirects a few menus to
 * others. HandleMenuLabel looks up a menu's label by its enum name.
 */
#region

using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;

#endregion

namespace Velledex.DeviceModel.Core.Helpers
{
    public static class MenuHelper
    {
        public static LayoutStyle GetLayout(MenuSourceType menuType)
        {
            switch (menuType)
            {
                case MenuSourceType.Navigation:
                    return LayoutStyle.Navigation;
                case MenuSourceType.Unmanaged:
                    return LayoutStyle.Unmanaged;
                case MenuSourceType.Managed:
                    return LayoutStyle.Managed;
                case MenuSourceType.Default:
                    return LayoutStyle.Default;
            }

            // Reached only for a source type value with no case above; such a value also gets the
            // default layout.
            return LayoutStyle.Default;
        }

        /// <summary>
        /// Sends both configuration menus to Calibration and the compare, bulk-edit and bulk-transfer menus to
        /// the device's Configure menu, whose items they show; every other menu passes unchanged.
        /// </summary>
        public static DeviceMenu GetEddlMenu(DeviceMenu menu)
        {
            switch (menu)
            {
                case DeviceMenu.DeviceConfig:
                    return DeviceMenu.Calibration;
                case DeviceMenu.CCSDeviceConfiguration:
                    return DeviceMenu.Calibration;
                case DeviceMenu.Compare:
                case DeviceMenu.BulkEdit:
                case DeviceMenu.ConfigureForBulkTransfer:
                    return DeviceMenu.Configure;
                default:
                    return menu;
            }
        }


        public static string HandleMenuLabel(DeviceMenu menu)
        {
            string label;

            // The enum name is the resource key; for example, DeviceMenu.Calibration looks up
            // "Calibration".
            label = DeviceScreenResource.ResourceManager.GetString(menu.ToString());
            // A missing or empty resource falls back to the bare enum name, so the returned label
            // is never null or empty.
            if (string.IsNullOrEmpty(label))
                label = menu.ToString();

            return label;
        }
    }
}

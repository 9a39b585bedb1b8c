using System;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Menu Rule that holds the Root menu rules for Handheld non eddl Menu
    /// </summary>
    public class HandheldNonEddlRootMenuRule : BaseRootMenuRule
    {
        /// <summary>
        /// Handheld Non-Eddl Root Menu Rule
        /// </summary>
        public HandheldNonEddlRootMenuRule(ILogger logger)
            : base(LayoutStyle.NonEddl, logger)
        {
            // Only DeviceMenu is mapped, so every other kind returns null with a warning.
            this.RootMenus.Add(DeviceMenu.Configure, "root_menu");
        }

        /// <summary>
        /// Retreives the menu type for a device
        /// </summary>
        /// <returns>Menu source type</returns>
        public override MenuSourceType GetMenuType()
        {
            return MenuSourceType.HandHeldMenu;
        }

        /// <summary>
        /// Retrieve the the Top level menu item object that matches with the DeviceMenu and Root Menu.
        /// If not present, returns null
        /// </summary>
        public override ITopLevelFunctionalGroup TryGetMenu(System.Collections.Generic.List<ITopLevelFunctionalGroup> functionalGroups, DeviceMenu menu)
        {
            if (IsMenuValid(menu))
            {
                // Exact equality is used here instead of the base class's substring match, because
                // "root_menu" is also a substring of names such as "device_root_menu". A substring
                // match could therefore select the wrong group.
                return functionalGroups.FirstOrDefault(x => x.BrowseName.Equals(RootMenus[menu]));
            }

            MenuBuilderLogEntry logMessage = new MenuBuilderLogEntry("rootMenu name provided is not either null or empty.", System.Diagnostics.TraceEventType.Warning);
            Logger.Log(logMessage);
            return null;
        }
    }
}

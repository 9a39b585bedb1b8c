/*
 * Offline root-menu rule for handheld non-EDDL devices, using tab-style layout, menus from the
 * source itself and the default offline renderer behavior. TryGetMenu takes the browse name
 * registered for the requested menu and returns the first functional group that carries that name.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.CCS.Client.Interfaces;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Sets the layout style for a handheld menu rule for non-eddl taking the offline scenario into account
    /// </summary>
    public class OfflineHandheldNonEddlRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public OfflineHandheldNonEddlRootMenuRule(ILogger logger)
            : base(LayoutStyle.TabStyle, logger)
        {
            // This is the only mapping this constructor adds, and TryGetMenu compares group browse
            // names against this value.
            RootMenus.Add(DeviceMenu.ConfigureOffline, "root_menu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Self;

        /// <inheritdoc />
        public override ITopLevelFunctionalGroup TryGetMenu(List<ITopLevelFunctionalGroup> functionalGroups, DeviceMenu menu)
        {
            // The check runs first so that the RootMenus lookup below only runs for menus the base
            // rule accepts.
            if (IsMenuValid(menu))
            {
                // Yields null when no group's BrowseName equals the mapped name; if several groups
                // match, the earliest in the list wins.
                return functionalGroups.FirstOrDefault(o => o.BrowseName.Equals(RootMenus[menu]));
            }
            else
            {
                // zero tolerance
                var entry = new MenuBuilderLogEntry("rootMenu name provided is not either null or empty.", TraceEventType.Warning);
                Logger.Log(entry);
                // Callers get null here and also when no group matches, so null alone does not
                // tell the two cases apart.
                return null;
            }
        }

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}

/*
 * Builds the list of top-level menu items for a device view. Each Build overload fetches the
 * view's top-level functional groups from the data source once, then passes each requested menu to
 * GetSupportedViewMenu. That method reads any label, source-type, layout and row-break overrides
 * from the device type info. It finds the functional group either through an override-source rule
 * or through the first rule in the specifier's list that matches, and then settles the label and
 * layout. Menus with no matching group come back null and are left out, so the result keeps the
 * order of specifier.Menus minus the unmatched menus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceModel.Core.Providers;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.DeviceModel.Core.Helpers;
using MenuHelper = Velledex.DeviceModel.Core.Helpers.MenuHelper;
using Velledex.DeviceUI.Compare.Common.Behavior;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.MenuBuilders
{
    public class DeviceMenuBuilder : IMenuBuilder
    {
        /// <summary>
        /// Shared with the OverrideRootMenuRule that GetSupportedViewMenu creates, so override
        /// lookups log to the same sink as the builder.
        /// </summary>
        protected readonly ILogger Logger;

        public DeviceMenuBuilder(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Compare variant: it also logs every retrieved functional group, and it turns the
        /// DeviceIndTools menu into a compare menu item.
        /// </summary>
        public virtual List<ITopLevelMenuItem> Build(CompareMenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource)
        {
            List<ITopLevelMenuItem> menuList = new List<ITopLevelMenuItem>();
            MenuBuilderLogEntry logEntry = new MenuBuilderLogEntry("Retrieving Compare topLevelFunctionalGroup items");
            Logger.Log(logEntry);
            // Fetched once per Build call and reused for every menu in the loop below; each menu
            // searches this same list.
            List<ITopLevelFunctionalGroup> topLevelFunctionalGroups = dataSource.GetTopLevelFunctionalGroups(specifier.View);

            var itemListLogMessage = new StringBuilder();
            itemListLogMessage.AppendLine("topLevelFunctionalGroup items retrieved:");
            foreach (var item in topLevelFunctionalGroups)
            {
                itemListLogMessage.AppendLine(
                    $"\t[{item.BrowseName}] [{item.BrowsePath}] [{item.NodeId}]");
            }

            var logMessage = itemListLogMessage.ToString();
            logEntry = new MenuBuilderLogEntry(logMessage);
            Logger.Log(logEntry);


            foreach (var viewMenu in specifier.Menus)
            {
                ITopLevelMenuItem topLevelMenu = GetSupportedViewMenu(viewMenu, specifier.MenuRules, topLevelFunctionalGroups, deviceInfo, dataSource, specifier.View);
                // The as-cast yields null both when no group matched and when the item is some
                // other ITopLevelMenuItem type, so both cases are dropped from a compare build.
                DeviceTopLevelMenuItem deviceMenuItem = topLevelMenu as DeviceTopLevelMenuItem;
                if (deviceMenuItem != null)
                {
                    if (viewMenu == DeviceMenu.DeviceIndTools)
                    {
                        // The base behavior has all three flags off. The compare behavior takes
                        // its three flags from the device item's own behavior and keeps this
                        // all-off behavior as its base.
                        IRendererBehavior baseBehavior = new RendererBehavior(false, false, false);
                        ICompareRendererBehavior compareBehavior = new CompareRendererBehavior(deviceMenuItem.RendererBehavior.ShouldAllowValueOutOfRangeInputs, deviceMenuItem.RendererBehavior.ShouldAllowUserMethodsToRun, deviceMenuItem.RendererBehavior.ShouldAllowUipsToRun, baseBehavior);
                        // The device item's functional group is passed in both group positions of
                        // the compare item. Layout, source type, label, name and help are copied
                        // over unchanged.
                        CompareDeviceTopLevelMenuItem compareMenuItem = new CompareDeviceTopLevelMenuItem(deviceMenuItem.TopLevelFunctionalGroup, deviceMenuItem.TopLevelFunctionalGroup, deviceMenuItem.Layout, deviceMenuItem.MenuSourceType, deviceMenuItem.Label, deviceMenuItem.Name, deviceMenuItem.Help, compareBehavior);
                        menuList.Add(compareMenuItem);

                    }
                    else
                    {
                        menuList.Add(topLevelMenu);
                    }
                }
            }
            return menuList;
        }

        /// <summary>
        /// Plain variant: it keeps any non-null item whatever its concrete type, and it does not
        /// log the retrieved groups.
        /// </summary>
        public virtual List<ITopLevelMenuItem> Build(MenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource)
        {
            List<ITopLevelMenuItem> menuList = new List<ITopLevelMenuItem>();
            List<ITopLevelFunctionalGroup> topLevelFunctionalGroups = dataSource.GetTopLevelFunctionalGroups(specifier.View);


            foreach (var viewMenu in specifier.Menus)
            {
                ITopLevelMenuItem topLevelMenu = GetSupportedViewMenu(viewMenu, specifier.MenuRules, topLevelFunctionalGroups, deviceInfo, dataSource, specifier.View);

                if (topLevelMenu != null)
                {
                    menuList.Add(topLevelMenu);
                }
            }
            return menuList;
        }


        /// <summary>
        /// Function to return a ITopLevelMenuItem object representing the input View
        /// </summary>
        /// <param name="menu">Input View that must be supported</param>
        /// <param name="menuRules">List of all the rules that are specified under specifier</param>
        /// <returns>ITopLevelMenuItem</returns>
        private ITopLevelMenuItem GetSupportedViewMenu(DeviceMenu menu, List<IMenuRule> menuRules
            , List<ITopLevelFunctionalGroup> topLevelFunctionalGroups, IDeviceTypeInfoProvider deviceInfo
            , IDeviceDataSource dataSource, IView view)
        {

            // These defaults apply when deviceInfo is null: no label override, Op source type,
            // Default layout, no source override, and image row breaks left on.
            ITopLevelMenuItem topLevelMenuItem = null;
            // Stays null only if no group is found. The early return below means every later use
            // of activeMenuRule sees a rule.
            ITopLevelFunctionalGroup functionalGroup = null;
            string menuLabel = String.Empty;
            MenuSourceType menuType = MenuSourceType.Op;
            LayoutStyle menuLayout = LayoutStyle.Default;
            string layoutMenuSourceOverride = String.Empty;
            IMenuRule activeMenuRule = null;
            bool rowBreakAfterNonInlineImage = true;


            MenuBuilderLogEntry logEntry;

            if (deviceInfo != null)
            {
                // Check to see if the menu has been overridden
                menuLabel = deviceInfo.GetLabelOverride(menu);
                // When false, Cyvovan layouts are switched to the
                // CyvovanWithNoRowbreaksAfterNonInlineImage variant further down.
                rowBreakAfterNonInlineImage = deviceInfo.RowbreakAfterNonInlineImage();

                // Populate the return variables
                menuType = deviceInfo.GetLayoutSourceOverride(menu);

                // The starting layout comes from the overridden source type. If it is still
                // Default, the matching rule decides the layout later.
                menuLayout = MenuHelper.GetLayout(menuType);

                layoutMenuSourceOverride = deviceInfo.GetLayoutMenuSourceOverride(menu);

                var menuInformationLogMessage = new StringBuilder();
                menuInformationLogMessage.AppendLine("Menu Override Information: ");
                menuInformationLogMessage.AppendLine("\tMenuLabel: " + menuLabel);
                menuInformationLogMessage.AppendLine($"\tMenuType: {menuType}");
                menuInformationLogMessage.AppendLine($"\tMenuLayout: {menuLayout}");
                menuInformationLogMessage.AppendLine("\tlayoutMenuSourceOverride: " + layoutMenuSourceOverride);
                menuInformationLogMessage.AppendLine($"rowBreakAfterNonInlineImage: {rowBreakAfterNonInlineImage}");
                var logMessage = menuInformationLogMessage.ToString();
                logEntry = new MenuBuilderLogEntry(logMessage);
                Logger.Log(logEntry);
            }

            // An empty override takes the rule path. That includes the case where deviceInfo is
            // null, because the default is String.Empty.
            if (!String.IsNullOrEmpty(layoutMenuSourceOverride))
            {
                activeMenuRule = new OverrideRootMenuRule(Logger);
                // Unlike the rule path, only Cyvovan is forced to CyvovanWithNoRowbreaksAfterNonInlineImage here; a Default override
                // still goes through the rule-based layout lookup below.
                if (menuLayout == LayoutStyle.Cyvovan && !rowBreakAfterNonInlineImage)
                {
                    activeMenuRule.SetMenuLayout(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage);
                    menuLayout = LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage;
                }

                // Here the group is searched by the override string, not by a DeviceMenu value,
                // and no rule list is consulted.
                functionalGroup = activeMenuRule.TryGetMenu(topLevelFunctionalGroups, layoutMenuSourceOverride);
            }
            else
            {
                // Rules search for the EDDL menu mapped from the requested menu. The label and
                // DeviceIndTools checks later still use the original menu value.
                DeviceMenu activeDeviceMenu = MenuHelper.GetEddlMenu(menu);

                // The list order sets priority, because the first rule that returns a group wins
                // and stops the loop. An empty list, or one where every rule misses or is skipped,
                // leaves functionalGroup null.
                foreach (IMenuRule menuRule in menuRules)
                {
                    // A wireless root-menu rule in the list makes the device root-menu rule skip
                    // the operate menus, unless the layout is already Cyvovan or CyvovanWithNoRowbreaksAfterNonInlineImage; the loop then
                    // falls through to the next rule.
                    if (menuRules.Any(rule => rule.GetType() == typeof(WirelessRootMenuRule))
                        && menuRule.GetType() == typeof(DeviceRootMenuRule)
                        && menuLayout != LayoutStyle.Cyvovan
                        && menuLayout != LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage
                        && (activeDeviceMenu == DeviceMenu.OperateBasic || activeDeviceMenu == DeviceMenu.OperateAdvanced))
                    {
                        // The wireless check compares exact runtime types, so a subclass of
                        // WirelessRootMenuRule or DeviceRootMenuRule does not trigger this skip.
                        logEntry = new MenuBuilderLogEntry("Skip the current rule if high latency and device_root_menu is existing but deviceinfo does not indicate to use EDDL rules based on the workflow for HART high latency device");
                        Logger.Log(logEntry);
                        continue;
                    }

                    functionalGroup = menuRule.TryGetMenu(topLevelFunctionalGroups, activeDeviceMenu);
                    if (functionalGroup != null)
                    {
                        activeMenuRule = menuRule;
                        // With image row breaks turned off, Cyvovan and Default both become CyvovanWithNoRowbreaksAfterNonInlineImage,
                        // and the rule is told too, so the Default step below is never reached
                        // for this menu.
                        if ((menuLayout == LayoutStyle.Cyvovan || menuLayout == LayoutStyle.Default) && !rowBreakAfterNonInlineImage)
                        {
                            activeMenuRule.SetMenuLayout(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage);
                            menuLayout = LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage;
                        }
                        break;
                    }
                }
            }

            // Returning here is what keeps activeMenuRule non-null below. The Build callers leave
            // this menu out of their list.
            if (functionalGroup == null)
            {
                return null;
            }

            logEntry = new MenuBuilderLogEntry("funcionalGroup [BrowseName: " + functionalGroup?.BrowseName + " BrowsePath: " + functionalGroup?.BrowsePath + "]");
            Logger.Log(logEntry);

            // Default doubles as "not decided yet": the matching rule supplies the menu type,
            // then the layout from the UID, and only if that is still Default does the rule's
            // default layout apply.
            if (menuLayout == LayoutStyle.Default)
            {
                Logger.Log(logEntry);
                // The rule's menu type replaces the overridden one only on this path. Example:
                // with deviceInfo null, menuType starts as Op and the layout as Default, so the
                // rule supplies the type, then the UID layout, then its own default layout. A
                // device override that yields Cyvovan keeps its own menu type.
                menuType = activeMenuRule.GetMenuType();
                menuLayout = activeMenuRule.GetMenuLayoutFromUid(dataSource, functionalGroup);
                if (menuLayout == LayoutStyle.Default)
                {
                    menuLayout = activeMenuRule.GetMenuLayout();
                }
            }

            // Label precedence is device override, then the data source label, then the MenuHelper
            // fallback. Example: Setup with no override skips the data source and takes
            // MenuHelper.HandleMenuLabel(Setup). An empty data source label for another menu also
            // falls through to the helper.
            if (String.IsNullOrEmpty(menuLabel))
            {
                if (menu != DeviceMenu.DeviceIndTools && menu != DeviceMenu.Setup)
                {
                    menuLabel = dataSource.GetMenuLabel(functionalGroup);
                }

                if (String.IsNullOrEmpty(menuLabel))
                {
                    menuLabel = MenuHelper.HandleMenuLabel(menu);
                }
            }

            // Build the menu given the building blocks (Functional Group, Label, and Rules) of the menu
            topLevelMenuItem = new DeviceTopLevelMenuItem(
                functionalGroup, menuLayout, menuType, menuLabel, menu, activeMenuRule.GetBehavior(), new DeviceParameterListProvider(view), "");

            // Log out the completed menu that the logic accumulated
            StringBuilder messageBuilder = new StringBuilder();
            // The log reads Name, Label and BrowsePath back from the finished item rather than
            // from the local variables, so it shows what the item actually holds.
            messageBuilder.AppendLine("topLevelMenu Information: ");
            messageBuilder.AppendLine($"\nName: {topLevelMenuItem.Name}");
            messageBuilder.AppendLine("\nLabel: " + topLevelMenuItem.Label);
            messageBuilder.AppendLine("\nBrowsePath: " + topLevelMenuItem.BrowsePath);
            logEntry = new MenuBuilderLogEntry(messageBuilder.ToString());
            Logger.Log(logEntry);

            // The behavior on the item comes from whichever rule produced the group, either the
            // override rule or the first matching list rule. Each item gets its own
            // DeviceParameterListProvider built over the view.
            return topLevelMenuItem;
        }
    }
}

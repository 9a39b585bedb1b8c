/*
 * Builds the top-level menu for an offline device view by trying each requested menu in order
 * until one resolves to a functional group, and returning that single item. For each menu it reads
 * optional per-device overrides for label, layout source and menu source. With no source override,
 * it asks the configured root-menu rules in turn for a group. With a source override, it uses an
 * override rule that looks up the named source. The rule that finds the group then settles the
 * item's layout, type and behavior. When the device turns off row breaks after non-inline images,
 * a Cyvovan or Default layout is forced to the no-row-break Cyvovan variant.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Helpers;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Providers;
using Velledex.DeviceModel.Core.RootMenuRules;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using LayoutStyle = Velledex.DeviceScreens.Interfaces.LayoutStyle;
using DeviceTopLevelMenuItem = Velledex.DeviceModel.Core.Models.DeviceTopLevelMenuItem;

namespace Velledex.DeviceModel.Core.MenuBuilders
{
    public class OfflineDeviceMenuBuilder : DeviceMenuBuilder
    {
        public OfflineDeviceMenuBuilder(ILogger logger) : base(logger){}

        /// <summary>
        /// Returns a list with at most one item, built from the first entry in specifier.Menus that
        /// resolves. The list is empty when none resolve or when Menus is empty.
        /// </summary>
        public override List<ITopLevelMenuItem> Build(Models.MenuBuilderSpecifier specifier,  IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource)
        {
            var topLevelMenuItems = new List<ITopLevelMenuItem>();

            // The groups are read once for the view and shared by every menu attempt.
            var groups = dataSource.GetTopLevelFunctionalGroups(specifier.View);

            ITopLevelMenuItem topRootMenuItem = null;

            foreach (var menu in specifier.Menus)
            {
                // A null result means no group was found for this menu, so the next menu is tried;
                // the order of Menus is therefore the priority.
                topRootMenuItem = Build(menu, specifier.MenuRules, groups, deviceInfo, dataSource, specifier.View);

                if (topRootMenuItem != null)
                {
                    topLevelMenuItems.Add(topRootMenuItem);
                    break;
                }
            }

            return topLevelMenuItems;
        }

        /// <summary>
        /// Resolves one menu to a top-level item, or returns null when no group is found, logging
        /// the override values, the chosen group and the final item along the way.
        /// </summary>
        private ITopLevelMenuItem Build(DeviceMenu menu, List<IMenuRule> menuRules, List<ITopLevelFunctionalGroup> groups, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource, IView view)
        {
            ITopLevelMenuItem topLevelMenu = null;
            ITopLevelFunctionalGroup group = null; 
            string menuLabel = string.Empty;
            MenuSourceType menuType = MenuSourceType.NotDefined;
            LayoutStyle menuLayout = LayoutStyle.Default;
            string layoutMenuSourceOverride = string.Empty;
            IMenuRule menuRule = null;
            // Stays true when deviceInfo is null, so the CyvovanWithNoRowbreaksAfterNonInlineImage layout switch below never fires
            // without device info.
            bool rowBreakAfterNonInlineImage = true; // Default value for the rowBreakAfterNonInlineImage is true
            IMenuRule menuRuleToApply = null;

            // Without device info, the label stays empty, the type stays NotDefined, the layout
            // stays Default and there is no source override, so the rule-list path below is taken.
            if (deviceInfo != null)
            {
                menuLabel = deviceInfo.GetLabelOverride(menu);
                rowBreakAfterNonInlineImage = deviceInfo.RowbreakAfterNonInlineImage();

                // The layout is derived from the overridden source type through MenuHelper; a
                // Default result leaves the layout for the matched rule to decide later.
                menuType = deviceInfo.GetLayoutSourceOverride(menu);
                menuLayout = MenuHelper.GetLayout(menuType);

                layoutMenuSourceOverride = deviceInfo.GetLayoutMenuSourceOverride(menu);

                StringBuilder occuranceSb = new StringBuilder();
                occuranceSb.AppendLine("Menu Override Information: ");
                occuranceSb.AppendLine("\tMenuLabel: " + menuLabel);
                occuranceSb.AppendLine($"\tMenuType: {menuType}");
                occuranceSb.AppendLine($"\tMenuLayout: {menuLayout}");
                occuranceSb.AppendLine("\tlayoutMenuSourceOverride: " + layoutMenuSourceOverride);
                occuranceSb.AppendLine($"rowBreakAfterNonInlineImage: {rowBreakAfterNonInlineImage}");

                var message = new MenuBuilderLogEntry(occuranceSb.ToString(), TraceEventType.Information);
                Logger.Log(message);
            }

            // With no source override, the EDDL menu name is offered to each rule in list order
            // and the first rule that returns a group wins, so the order of the rules decides
            // priority.
            if (string.IsNullOrEmpty(layoutMenuSourceOverride))
            {
                var eddlMenu = MenuHelper.GetEddlMenu(menu);

                foreach (var ruleOverride in menuRules)
                {
                    group = ruleOverride.TryGetMenu(groups, eddlMenu);
                    if (group != null)
                    {
                        menuRuleToApply = ruleOverride;

                        if ((menuLayout == LayoutStyle.Cyvovan || menuLayout == LayoutStyle.Default) && !rowBreakAfterNonInlineImage)
                        {
                            menuRuleToApply.SetMenuLayout(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage);
                            menuLayout = LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage;
                        }
                        break;
                    }
                }
            }
            else
            {
                // With a source override, a new override rule looks the group up by the override
                // string instead of by the menu's EDDL name.
                menuRule = new OverrideRootMenuRule(Logger);

                // Here only Cyvovan is forced to CyvovanWithNoRowbreaksAfterNonInlineImage; Default is handled by the
                // shared check after the group is found.
                if (menuLayout == LayoutStyle.Cyvovan && !rowBreakAfterNonInlineImage)
                {
                    menuRule.SetMenuLayout(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage);
                    menuLayout = LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage;
                }

                group = menuRule.TryGetMenu(groups, layoutMenuSourceOverride);
            }

            // Both paths reach this point; a null group makes the caller move on to the next menu.
            if (group == null)
            {
                var message = new MenuBuilderLogEntry($"The offline root menu nor the fallback menu was not found for this DD.", TraceEventType.Information);
                Logger.Log(message);

                return null;
            }

            // Only the rule-list path sets menuRuleToApply, so on the override path menuRule is
            // still the override rule. In either case menuRule is non-null once a group has been
            // found.
            if (menuRuleToApply != null)
            {
                menuRule = menuRuleToApply;
            }

            // Repeats the CyvovanWithNoRowbreaksAfterNonInlineImage switch for both paths, so an override layout of Default
            // also becomes CyvovanWithNoRowbreaksAfterNonInlineImage when row breaks after non-inline images are off.
            if ((menuLayout == LayoutStyle.Cyvovan || menuLayout == LayoutStyle.Default) && !rowBreakAfterNonInlineImage)
            {
                if (menuRule != null)
                {
                    menuRule.SetMenuLayout(LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage);
                }
                menuLayout = LayoutStyle.CyvovanWithNoRowbreaksAfterNonInlineImage;
            }

            var groupLogEntry = new MenuBuilderLogEntry($"funcionalGroup [BrowseName: {group.BrowseName} BrowsePath: {group.BrowsePath}]", TraceEventType.Information);
            Logger.Log(groupLogEntry);

            // Default here means no override fixed the layout, so the rule supplies the type, the
            // layout is read from the group's UID, and the rule's own layout is the last fallback.
            // For example, with row breaks turned off, Default was already switched above, so this
            // block is skipped.
            if (menuLayout == LayoutStyle.Default)
            {
                Logger.Log(groupLogEntry);

                menuType = menuRule.GetMenuType();
                menuLayout = menuRule.GetMenuLayoutFromUid(dataSource, group);

                if (menuLayout == LayoutStyle.Default)
                {
                    menuLayout = menuRule.GetMenuLayout();
                }
            }

            // An empty label for ConfigureOffline or Root falls back to the localized offline root
            // label; every other menu keeps an empty label.
            if (string.IsNullOrEmpty(menuLabel) && (menu == DeviceMenu.ConfigureOffline || menu == DeviceMenu.Root))
            {
                menuLabel = DeviceScreenResource.ConfigureOfflineRootMenuLabel;
            }

            // Behavior comes from the chosen rule, and the parameter list provider is built over
            // the same view that was used to fetch the groups.
            topLevelMenu = new DeviceTopLevelMenuItem(group, menuLayout, menuType, menuLabel, menu, menuRule.GetBehavior(), new DeviceParameterListProvider(view), "");

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("topLevelMenu Information: ");
            sb.AppendLine($"\nName: {topLevelMenu.Name}");
            sb.AppendLine("\nLabel: " + topLevelMenu.Label);
            sb.AppendLine("\nBrowsePath: " + topLevelMenu.BrowsePath);

            Logger.Log(new MenuBuilderLogEntry(sb.ToString(), TraceEventType.Information));

            return topLevelMenu;
        }

        /// <summary>
        /// Tries the rules in order, matching on the DeviceMenu value directly rather than on its
        /// EDDL name, and returns the first group found with its rule through menuRule. Both are
        /// null when no rule matches or the list is empty.
        /// </summary>
        private ITopLevelFunctionalGroup GetApplicableMenuRule(DeviceMenu menu, List<IMenuRule> menuRules, List<ITopLevelFunctionalGroup> groups, out IMenuRule menuRule)
        {
            ITopLevelFunctionalGroup group = null;
            menuRule = null;

            foreach (var rule in menuRules)
            {
                group = rule.TryGetMenu(groups, menu);

                if (group != null)
                {
                    menuRule = rule;
                    break;
                }
            }

            return group;
        }
    }
}

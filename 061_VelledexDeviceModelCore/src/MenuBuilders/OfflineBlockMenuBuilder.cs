/*
 * Builds the offline block menus for a device view. For each requested device menu, it walks the
 * view's blocks, asks the menu rules which functional group each block contributes, and wraps the
 * matches into block menu items under one top-level item. The normal Build drops aggregate blocks,
 * starts one GetMenuInfo task per menu and waits for all of them before collecting the non-null
 * results in menu order. The compare Build runs each menu in turn and wraps the TransducerList
 * menu in a compare item. Each GetMenuInfo call consumes its own copy of the block list and
 * returns null when the menu ends up with no items.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceModel.Core.Helpers;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Common.Behavior;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Velledex.DeviceModel.Core.MenuBuilders
{
    public class OfflineBlockMenuBuilder : BlockMenuBuilder
    {
        /// <summary>
        /// Constructor with input as logger
        /// </summary>
        /// <param name="logger"></param>
        public OfflineBlockMenuBuilder(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Get the BlockMenu
        /// </summary>
        /// <returns></returns>
        public override List<ITopLevelMenuItem> Build(MenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceTypeInfo, IDeviceDataSource dataSource)
        {
            var menus = new List<ITopLevelMenuItem>();

            var blocks = dataSource.GetBlocksInfo(specifier.View);

            // Aggregate blocks never reach these menus, while the compare Build below does not
            // apply this filter.
            blocks = blocks.Where(x => x.BlockType != BlockInfoManager.BlockTypeEnum.AGGREGATE_BLOCK).ToList();

            var tasks = new List<Task<ITopLevelMenuItem>>();
            foreach (var menu in specifier.Menus)
            {
                // Every task receives its own copy of the blocks list, because GetMenuInfo removes
                // entries from the list it is given.
                tasks.Add(GetMenuInfo(menu, specifier.MenuRules, blocks.ToList(), deviceTypeInfo, dataSource, specifier.View.BrowsePath));

            }

            // Blocks the caller until every menu task finishes. WhenAll returns results in the
            // same order as the tasks, so menus keep the order of specifier.Menus.
            var menuResults = Task.WhenAll(tasks).GetAwaiter().GetResult();
            for (var i = 0; i < menuResults.Length; ++i)
            {
                var menuResult = menuResults[i];

                // A null result means the menu had no matching block items and is left out.
                if (menuResult != null)
                    menus.Add(menuResult);
            }

            return menus;
        }

        /// <summary>
        /// Get the BlockMenu
        /// </summary>
        /// <returns></returns>
        public override List<ITopLevelMenuItem> Build(CompareMenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource)
        {
            var menus = new List<ITopLevelMenuItem>();

            var blocks = dataSource.GetBlocksInfo(specifier.View);

            foreach (var menu in specifier.Menus)
            {
                // Using .Result makes each menu finish before the next one starts. The as-cast
                // yields null for a result that is not an IBlockTopLevelMenuItem, which then drops
                // the menu like an empty one. Each call again gets its own copy of the blocks,
                // because the list passed in is emptied.
                var menuResult = GetMenuInfo(menu, specifier.MenuRules, blocks.ToList(), deviceInfo, dataSource, specifier.View.BrowsePath).Result as IBlockTopLevelMenuItem;
                if (menu == DeviceMenu.TransducerList && menuResult != null)
                {
                    // This inner behaviour is built with all three flags false, while the outer
                    // CompareRendererBehavior copies the three permission flags from the menu's
                    // own behaviour.
                    var rendererBehavior = new RendererBehavior(false, false, false);
                    var compareRendererBehavior = new CompareRendererBehavior(menuResult.RendererBehavior.ShouldAllowValueOutOfRangeInputs,
                        menuResult.RendererBehavior.ShouldAllowUserMethodsToRun,
                        menuResult.RendererBehavior.ShouldAllowUipsToRun, rendererBehavior);

                    // The same item list is passed for both sides of the comparison, together with
                    // the view's browse path.
                    var compareMenuResult = new CompareBlockTopLevelMenuItem(menuResult.Items, menuResult.Items, menuResult.Label, menuResult.Name, specifier.View.BrowsePath, menuResult.Help, compareRendererBehavior);

                    menus.Add(compareMenuResult);
                }
                else if (menuResult != null)
                {
                    menus.Add(menuResult);
                }
            }

            return menus;
        }

        private async Task<ITopLevelMenuItem> GetMenuInfo(DeviceMenu menu, List<IMenuRule> menuRules, List<IBlockItem> blocks, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource, string browsePath)
        {
            string label;
            List<IBlockMenuItem> blockMenuItems = new List<IBlockMenuItem>();

            var eddlMenu = MenuHelper.GetEddlMenu(menu);

            var builder = new StringBuilder();
            builder.AppendLine(string.Format("GetMenuInfo for [{0}].", eddlMenu));

            var count = blocks.Count;
            // Consumes the list from the front: each pass reads the first entry with a fresh
            // enumerator and then removes it. Example: [A, B, C] with count 3 handles A, leaving
            // [B, C] and count 2, then B, then C, ending with an empty list.
            while (count > 0)
            {
                IEnumerator<IBlockItem> enumerator = blocks.GetEnumerator();
                enumerator.MoveNext();
                IBlockItem block = enumerator.Current;

                if (block != null)
                {
                    builder.AppendLine(string.Format("\tBlock: {0}, Index: {1}, BlockType: {2}", block.BlockLabel, block.BlockIndex, block.BlockType));

                    // Rules are tried in order, and the first one that yields a functional group
                    // for this block wins. The break below stops at that match, so a block adds at
                    // most one item per menu.
                    foreach (var menuRule in menuRules)
                    {
                        var funcGroup = menuRule.TryGetMenu(block.TopLevelFunctionalGroups, menu);
                        if (funcGroup == null)
                            continue;

                        IUidLayout uidLayout = null;
                        var menuSourceType = MenuSourceType.Block;
                        var layout = LayoutStyle.Default;

                        var rendererBehavior = menuRule.GetBehavior();

                        // The UID lookups run on a task-pool task and are awaited before
                        // continuing, so items are still added one block at a time and in block
                        // order.
                        await Task.Factory.StartNew(() =>
                        {
                            uidLayout = dataSource.GetUidLayout(funcGroup);
                            menuSourceType = menuRule.GetMenuType();
                            layout = menuRule.GetMenuLayoutFromUid(dataSource, funcGroup);

                            // A layout read from the UID takes precedence, and the rule's own
                            // layout applies only when the UID reports NotDefined.
                            if (layout == LayoutStyle.NotDefined)
                                layout = menuRule.GetMenuLayout();
                        });

                        var newMenuLabel = GetBlockMenuLabel(block);
                        var blockHelp = block.BlockHelp;
                        var blockMenuItem = new BlockMenuItem(uidLayout, layout, menuSourceType, newMenuLabel, menu, block, funcGroup, blockHelp, rendererBehavior);

                        blockMenuItems.Add(blockMenuItem);

                        builder.AppendLine(string.Format("\t\tBlockMenuItem [Label: {0}, Layout: {1}, DeviceMenu: {2}]", newMenuLabel, layout, menu));
                        break;
                    }
                }

                // This also runs for a null entry, so that entry is removed too and the loop still
                // advances.
                blocks.Remove(block);
                count--;
                enumerator.Dispose();
            }

            Logger.Log(new MenuBuilderLogEntry(builder.ToString(), System.Diagnostics.TraceEventType.Information));

            if (blockMenuItems.Count > 0)
                blockMenuItems = SortBlockMenus(blockMenuItems);

            // An empty Maintenance menu is dropped before its label is resolved.
            if (menu == DeviceMenu.Maintenance && blockMenuItems.Count == 0)
                return null;

            label = MenuHelper.HandleMenuLabel(menu);
            // Only ConfigureOffline gets a fallback when the resolved label is null or empty,
            // while other menus keep whatever label was returned.
            if (menu == DeviceMenu.ConfigureOffline && string.IsNullOrEmpty(label))
                label = DeviceScreenResource.ConfigureOfflineRootMenuLabel;

            var menuItem = blockMenuItems.FirstOrDefault();
            // Any other menu with no items is dropped here as well, so every empty menu yields
            // null.
            if (menuItem == null)
                return null;

            // The top-level item takes its renderer behaviour from the first item after sorting,
            // and its help text is empty.
            return new BlockTopLevelMenuItem(blockMenuItems, label, menu, menuItem.RendererBehavior, browsePath, "");
        }
    }
}

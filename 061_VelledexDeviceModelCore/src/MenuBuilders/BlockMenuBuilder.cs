/*
 * Builds the top-level menus for a device view by matching the view's blocks against an ordered
 * list of menu rules. For each requested device menu, GetMenuInfo walks the blocks and skips
 * PartialSecondary ones. It creates at most one BlockMenuItem per block, taken from the first rule
 * that yields a functional group. It then logs a trace, moves a leading Device item to the end and
 * wraps the items in a BlockTopLevelMenuItem. A menu that matches no block gives null and is left
 * out of the result. The compare overload rewraps the DeviceDiagnostics menu in a compare item.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Helpers;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.Compare.Common.Behavior;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.MenuBuilders
{

    /// <summary>
    /// Builds the available menus from DD/UID combinations. This menu builder will use built in logic
    /// to generate the menu structure.  
    /// </summary>
    public class BlockMenuBuilder : IMenuBuilder
    {
        #region Protected Fields 

        /// <summary>
        /// Receives one information entry per GetMenuInfo call, listing each block inspected and
        /// each item created.
        /// </summary>
        protected readonly ILogger Logger;

        #endregion

        /// <summary>
        /// The logger is used on every GetMenuInfo call, so a null logger makes Build throw on its
        /// first menu.
        /// </summary>
        public BlockMenuBuilder(ILogger logger)
        {
            Logger = logger; 
        }

        /// <summary>
        /// Builds the available menus from DD/UID combinations. This menu builder will use rules
        /// to generate the menu structure.  
        /// </summary>
        /// <returns><see cref="TopLevelMenuItem"/></returns>
        public virtual List<ITopLevelMenuItem> Build(MenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceTypeInfo, IDeviceDataSource dataSource)
        {
            var topLevelMenuItems = new List<ITopLevelMenuItem>();
            // The blocks are read once per Build call, and every menu in the loop matches against
            // the same list.
            var blockMenus = dataSource.GetBlocksInfo(specifier.View);

            ITopLevelMenuItem topLevelMenu = null;

            foreach (var menu in specifier.Menus)
            {
                topLevelMenu = GetMenuInfo(menu, specifier.MenuRules, blockMenus, deviceTypeInfo, dataSource, specifier.View.BrowsePath);
                // Null means no block matched this menu, so the result can be shorter than
                // specifier.Menus or empty.
                if (topLevelMenu != null)
                    topLevelMenuItems.Add(topLevelMenu);
            }

            return topLevelMenuItems;
        }


        public virtual List<ITopLevelMenuItem> Build(CompareMenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource)
        {
            DeviceMenu menu; // which device menu is being considered
            IBlockTopLevelMenuItem topLevelMenuItem; // top level menu item of the device menu
            var topLevelMenuItems = new List<ITopLevelMenuItem>();
            var blockMenus = dataSource.GetBlocksInfo(specifier.View);
            foreach (var menuEnum in specifier.Menus)
            {
                menu = menuEnum;

                // create a top level menu intance
                topLevelMenuItem = GetMenuInfo(menu, specifier.MenuRules, blockMenus, deviceInfo, dataSource, specifier.View.BrowsePath) as IBlockTopLevelMenuItem;
                if (menu == DeviceMenu.DeviceDiagnostics && topLevelMenuItem != null)
                {
                    // The inner behaviour allows nothing while the three permission flags are
                    // copied from the rule's behaviour.
                    var baseBehavior = new RendererBehavior(false, false, false);
                    var compareBehavior = new CompareRendererBehavior(
                        topLevelMenuItem.RendererBehavior.ShouldAllowValueOutOfRangeInputs,
                        topLevelMenuItem.RendererBehavior.ShouldAllowUserMethodsToRun,
                        topLevelMenuItem.RendererBehavior.ShouldAllowUipsToRun,
                        baseBehavior);

                    // The compare item keeps the label, name and help of the built item but takes
                    // its browse path from the specifier's view.
                    var compareMenuItem = new CompareBlockTopLevelMenuItem(topLevelMenuItem.Items, topLevelMenuItem.Items, topLevelMenuItem.Label, topLevelMenuItem.Name, specifier.View.BrowsePath, help: topLevelMenuItem.Help, compareRendererBehavior: compareBehavior);
                    topLevelMenuItems.Add(compareMenuItem);
                }
                else if (topLevelMenuItem != null)
                {
                    topLevelMenuItems.Add(topLevelMenuItem);
                }
            }

            return topLevelMenuItems;
        }

        /// <summary>
        /// Returns null when no block yields a menu item, and otherwise returns a top-level item
        /// over the sorted block items.
        /// </summary>
        private ITopLevelMenuItem GetMenuInfo(DeviceMenu menu, List<IMenuRule> menuRules, List<IBlockItem> blocks, IDeviceTypeInfoProvider deviceInfo, IDeviceDataSource dataSource, string browsePath)
        {
            var blockMenuItems = new List<IBlockMenuItem>();

            var eddlMenu = MenuHelper.GetEddlMenu(menu);

            // Collects a trace of every block inspected and every item created, which is written
            // as one log entry after the loop.
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("GetMenuInfo for [{0}].", eddlMenu));

            foreach (var block in blocks)
            {
                // PartialSecondary blocks never get a menu item and are not written to the trace.
                if (block.BlockType == BlockInfoManager.BlockTypeEnum.PartialSecondary)
                    continue;

                sb.AppendLine(string.Format("\tBlock: {0}, Index: {1}, BlockType: {2}", block.BlockLabel, block.BlockIndex, block.BlockType));

                ITopLevelFunctionalGroup node = null;

                // Rules are tried in list order and the break ends the search on the first match,
                // so an earlier rule wins over a later one for the same block.
                foreach (var rule in menuRules)
                {
                    // a block gets at most one menu item
                    if (blockMenuItems.Exists(item => item.BlockItem == block))
                        continue;

                    // A non-null node is the functional group of this block that the rule assigns
                    // to the menu; it is also the key for the UID layout lookup.
                    if ((node = rule.TryGetMenu(block.TopLevelFunctionalGroups, eddlMenu)) != null)
                    {
                        var uidLayout = dataSource.GetUidLayout(node);
                        var layout = rule.GetMenuType();
                        // The UID layout takes priority; the rule's own layout is used only when
                        // the UID gives NotDefined.
                        var menuSourceType = rule.GetMenuLayoutFromUid(dataSource, node);

                        if (menuSourceType == LayoutStyle.NotDefined)
                        {
                            menuSourceType = rule.GetMenuLayout();
                        }

                        var rendererBehavior = rule.GetBehavior();

                        string blockMenuLabel;
                        // Non-Device blocks append their index to the type. For example, label
                        // "Flow", type Transducer and index 2 give "Flow (TRANSDUCER2)", while a
                        // Device block gives "Flow (DEVICE)".
                        if (block.BlockType != BlockInfoManager.BlockTypeEnum.Device)
                            blockMenuLabel = string.Format("{0} ({1}{2})", block.BlockLabel, block.BlockType.ToString().ToUpper(), block.BlockIndex);
                        else
                            blockMenuLabel = string.Format("{0} ({1})", block.BlockLabel, block.BlockType.ToString().ToUpper());

                        var blockMenuItem = new BlockMenuItem(uidLayout, menuSourceType, layout, blockMenuLabel, menu, block, node, help: block.BlockHelp,  rendererBehavior: rendererBehavior);
                        blockMenuItems.Add(blockMenuItem);
                        sb.AppendLine(string.Format("\t\tBlockMenuItem [Label: {0}, Layout: {1}, DeviceMenu: {2}]", blockMenuLabel, menuSourceType, menu));
                        break;
                    }
                }


            }

            // The entry is logged even when no item was created, so a menu that ends up null still
            // leaves a trace.
            var logEntry = new MenuBuilderLogEntry(sb.ToString(), TraceEventType.Information);
            Logger.Log(logEntry);

            // SortBlockMenus reads element 0 without a check, so it must not receive an empty
            // list.
            if (blockMenuItems.Count > 0)
                blockMenuItems = SortBlockMenus(blockMenuItems);

            if (menu == DeviceMenu.Review && blockMenuItems.Count == 0)
                return null;

            var firstBlockMenuItem = blockMenuItems.FirstOrDefault();
            if (firstBlockMenuItem == null)
                return null;

            // The renderer behaviour comes from the first item after sorting. For [Device,
            // Transducer], sorting gives [Transducer, Device], so the Transducer item's behaviour
            // is used.
            return new BlockTopLevelMenuItem(blockMenuItems, MenuHelper.HandleMenuLabel(menu), menu, firstBlockMenuItem.RendererBehavior, browsePath, help: "");
        }

        /// <summary>
        /// Checks only the first element and changes the list in place, returning the same
        /// instance. A Device item that is not first stays where it is.
        /// </summary>
        protected List<IBlockMenuItem> SortBlockMenus(List<IBlockMenuItem> blockMenus)
        {
            // the device block goes to the end
            if (blockMenus[0].BlockItem.BlockType == BlockInfoManager.BlockTypeEnum.Device)
            {
                // The item is appended before it is removed. Remove drops the first occurrence,
                // which is index 0, so [Device, T1, T2] becomes [T1, T2, Device], and a lone
                // [Device] stays unchanged.
                blockMenus.Add(blockMenus[0]);
                blockMenus.Remove(blockMenus[0]);
            }

            return blockMenus;
        }

        /// <summary>
        /// Uses the same label format as GetMenuInfo: every block type except Device, including
        /// unlisted ones through default, gets its upper-cased type followed by its index.
        /// </summary>
        protected string GetBlockMenuLabel(IBlockItem blockItem)
        {
            switch (blockItem.BlockType)
            {
                case BlockInfoManager.BlockTypeEnum.Transducer:
                case BlockInfoManager.BlockTypeEnum.Secondary:
                case BlockInfoManager.BlockTypeEnum.PartialSecondary:
                case BlockInfoManager.BlockTypeEnum.Tertiary:
                case BlockInfoManager.BlockTypeEnum.Tertiary1:
                case BlockInfoManager.BlockTypeEnum.Tertiary2:
                default:
                    {
                        return string.Format("{0} ({1}{2})", blockItem.BlockLabel, blockItem.BlockType.ToString().ToUpper(), blockItem.BlockIndex);
                    }
                case BlockInfoManager.BlockTypeEnum.Device:
                    {
                        return string.Format("{0} ({1})", blockItem.BlockLabel, blockItem.BlockType.ToString().ToUpper());
                    }
            }
        }

    }
}

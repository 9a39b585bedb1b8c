/*
 * Reads device-screen data from views, blocks and top-level functional groups, and turns result
 * wrappers into plain lists, layouts and labels. Each lookup returns a result whose Status is
 * checked before its Data or ItemsList is used, and items whose own status failed are dropped
 * without being reported. GetBlocksInfo builds on GetBlocks, then asks each block for its
 * functional groups and four attributes to build BlockItem objects. GetUidLayout and GetMenuLabel
 * both go from a functional group through GetUid and GetItems to the first successful item. Four
 * of the five methods catch exceptions, log them through the shared logger and return an empty or
 * null default instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceModel.Core.Providers;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Helpers
{
    /// <summary>
    /// This class provides methods to get data from a device view.
    /// </summary>
    public class DeviceDataSource : IDeviceDataSource
    {
        /// <summary>
        /// Set once in the constructor and shared by every method that logs; GetBlocks is the only
        /// method that never uses it.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDataSource"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public DeviceDataSource(ILogger logger)
        {
            this.logger = logger;
        }

        #region Public methods

        /// <summary>
        /// Delegate used for UID Left Hand menu.
        /// </summary>
        /// <param name="deviceView">Device view.</param>
        /// <returns>List of top level functional groups.</returns>
        public List<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups(IView deviceView)
        {
            // Created before the try so that callers get an empty list, never null, when the view
            // call fails or throws.
            List<ITopLevelFunctionalGroup> funcGroups = new List<ITopLevelFunctionalGroup>();
            try
            {
                var topLevelFunctionalGroupsResult = deviceView.GetTopLevelFunctionalGroups();
                if (topLevelFunctionalGroupsResult.Status.IsSuccessful)
                {
                    // Items are filtered one by one: a failed item is skipped while the successful
                    // ones around it are still added, so the list can be shorter than ItemsList.
                    topLevelFunctionalGroupsResult.ItemsList.ForEach((result) =>
                    {
                        if (result.Status.IsSuccessful)
                        {
                            funcGroups.Add(result.Data);
                        }
                    });
                }
                else
                {
                    string logMessage = string.Empty;
                    topLevelFunctionalGroupsResult.Status.InnerStatuses.ToList().ForEach(status => logMessage = logMessage + "\n" + status.StatusData.ToString());
                    this.logger.Log(new LogEntry("Failed to retrieve top level functional group list.", new List<string> { $"{deviceView.Id}", "DeviceScreen", "DeviceDataSource" }, TraceEventType.Error));
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown partway through the loop, ends up here;
                // groups added before the throw stay in the returned list.
                var logEntry = new LogEntry("An exception occurred while retrieiving the top level functional group list.", new List<string> { $"{deviceView.Id}", "DeviceScreen", "DeviceDataSource" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception: ", e);
                this.logger.Log(logEntry);
            }

            return funcGroups;
        }

        /// <summary>
        /// Gets the blocks of the device view.
        /// </summary>
        /// <param name="view">Device view.</param>
        /// <returns>List of blocks.</returns>
        public List<IBlock> GetBlocks(IView view)
        {
            // GetBlocks has no try/catch, so an exception from view.GetBlocks reaches the caller;
            // GetBlocksInfo relies on its own catch to absorb it.
            List<IBlock> blocks = new List<IBlock>();
            var blocksResult = view.GetBlocks();
            if (blocksResult.Status.IsSuccessful)
            {
                // If the overall status fails, the empty list from above is returned unchanged.
                blocks = blocksResult.ItemsList.Where((result) => result.Status.IsSuccessful).Select(resultList => resultList.Data).ToList();
            }

            return blocks;
        }

        /// <summary>
        /// Fetches the block items.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>List of BlockItems.</returns>
        public List<IBlockItem> GetBlocksInfo(IView view)
        {
            // Blocks whose functional groups or attributes could not be read are left out of this
            // list rather than added with partial data.
            var blockItemList = new List<IBlockItem>();
            try
            {
                var blocks = GetBlocks(view);
                foreach (var block in blocks)
                {
                    // A new list for each block, so the groups of one block never mix into another
                    // block's BlockItem.
                    var blockFunGroups = new List<ITopLevelFunctionalGroup>();
                    var funcGroups = block.GetTopLevelFunctionalGroups();
                    funcGroups.ItemsList.ForEach((tfg) =>
                    {
                        if (tfg.Status.IsSuccessful)
                        {
                            blockFunGroups.Add(tfg.Data);
                        }
                    });

                    // The attribute results are read below by position, 0 to 3, in the same order
                    // as these keys, so reordering or inserting a key changes which value lands in
                    // which field.
                    var keys = new List<string> { "Label", "BlockType", "BlockIndex", "Help" };
                    var results = block.GetAttributes(keys);
                    // Both the group lookup and the attribute lookup must succeed as a whole; if
                    // either fails, the block is skipped silently with no log entry.
                    if (funcGroups.Status.IsSuccessful && results.Status.IsSuccessful)
                    {
                        // Defaults for attributes whose own status failed: empty label and help,
                        // the enum's default value, and index 0.
                        string label = string.Empty;
                        string help = string.Empty;
                        BlockInfoManager.BlockTypeEnum blockType = default(BlockInfoManager.BlockTypeEnum);
                        uint blockIndex = 0;

                        if (results.ItemsList[0].Status.IsSuccessful)
                        {
                            label = (string)results.ItemsList[0].Data.Value;
                        }

                        if (results.ItemsList[1].Status.IsSuccessful)
                        {
                            blockType = (BlockInfoManager.BlockTypeEnum)results.ItemsList[1].Data.Value;
                        }

                        if (results.ItemsList[2].Status.IsSuccessful)
                        {
                            // Convert.ToUInt32 accepts any numeric type, so a stored value of 3
                            // becomes 3u; a negative or too-large value throws OverflowException,
                            // which the outer catch logs, stopping the loop with only the blocks
                            // built so far.
                            blockIndex = Convert.ToUInt32(results.ItemsList[2].Data.Value);
                        }

                        if (results.ItemsList[3].Status.IsSuccessful)
                        {
                            help = (string)results.ItemsList[3].Data.Value;
                        }

                        // The block itself is also handed to a BlockParameterListProvider, so its
                        // parameters can be fetched from the same block later.
                        IBlockItem blockItem = new BlockItem(block, blockIndex, label, blockType, blockFunGroups, new BlockParameterListProvider(block), help);
                        blockItemList.Add(blockItem);
                    }
                }
            }
            catch (Exception e)
            {
                // Logged under the view's Id; the method still returns whatever BlockItems were
                // added before the exception.
                var logEntry = new LogEntry("An exception occurred while retrieiving block details.", new List<string> { $"{view.Id}", "DeviceScreen", "DeviceDataSource" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception: ", e);
                this.logger.Log(logEntry);
            }

            return blockItemList;
        }

        /// <summary>
        /// Delegate used for UID Menu.
        /// </summary>
        /// <param name="topLevelFunctionalGroup">Top level functional group.</param>
        /// <returns>Uid layout.</returns>
        public IUidLayout GetUidLayout(ITopLevelFunctionalGroup topLevelFunctionalGroup)
        {
            // Stays null when GetUid fails, when GetItems fails, or when no item succeeded.
            IUidLayout uidLayout = null;
            try
            {
                var uidResult = topLevelFunctionalGroup.GetUid();
                if (uidResult.Status.IsSuccessful)
                {
                    var itemsResult = uidResult.Data.GetItems();
                    if (itemsResult.Status.IsSuccessful)
                    {
                        // FirstOrDefault gives null when there are no successful items, and
                        // casting null is allowed; a first item that is not an IUidLayout throws
                        // InvalidCastException, which the catch logs before null is returned.
                        uidLayout = (IUidLayout)itemsResult.ItemsList.Where((result) => result.Status.IsSuccessful).Select(resultItem => resultItem.Data).ToList().FirstOrDefault();
                    }
                }
                else
                {
                    // Only a GetUid failure is logged, as a warning naming the group's browse name
                    // and path; a GetItems failure just returns null quietly.
                    var logEntry = new LogEntry($"[{topLevelFunctionalGroup.BrowseName}] \n[{topLevelFunctionalGroup.BrowsePath}] \n\ttopLevelFunctionalGroup.GetUid() returned an error.", TraceEventType.Warning);
                    this.logger.Log(logEntry);
                }
            }
            catch (Exception e)
            {
                var logEntry = new LogEntry("An exception occurred while retrieiving uid layout.", new List<string> { "DeviceScreen", "DeviceDataSource" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception: ", e);
                this.logger.Log(logEntry);
            }

            return uidLayout;
        }

        /// <summary>
        /// Get the label of the <see cref="ITopLevelFunctionalGroup"/>.
        /// </summary>
        /// <param name="topLevelFunctionalGroup">An instance of <see cref="ITopLevelFunctionalGroup"/>.</param>
        /// <returns>Label of the <see cref="ITopLevelFunctionalGroup"/>.</returns>
        public string GetMenuLabel(ITopLevelFunctionalGroup topLevelFunctionalGroup)
        {
            // Returned unchanged for a null group, for the root menu, or whenever any step of the
            // lookup fails.
            string label = string.Empty;
            try
            {
                // The group whose BrowseName is "root_menu" never gets a label from this method.
                if (topLevelFunctionalGroup != null && topLevelFunctionalGroup.BrowseName != "root_menu")
                {
                    var uidResult = topLevelFunctionalGroup.GetUid();
                    if (uidResult.Status.IsSuccessful)
                    {
                        var itemsResult = uidResult.Data.GetItems();
                        if (itemsResult.Status.IsSuccessful)
                        {
                            var uidBase = itemsResult.ItemsList.Where(result => result.Status.IsSuccessful).Select(resultItem => resultItem.Data).ToList().FirstOrDefault();
                            // Unlike GetUidLayout, this uses a type test instead of a cast, so a
                            // first item of another type gives an empty label rather than an
                            // exception.
                            if (uidBase is IUidLayoutSummary)
                            {
                                var labelResult = ((IUidLayoutSummary)uidBase).GetLabel();
                                if (labelResult.Status.IsSuccessful)
                                {
                                    label = labelResult.Data;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var logEntry = new LogEntry("An exception occurred while retrieiving top level menu label.", new List<string> { "DeviceScreen", "DeviceDataSource" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception: ", e);
                this.logger.Log(logEntry);
            }

            // Exceptions are logged without the group's name, so the log entry does not show which
            // menu failed.
            return label;
        }
        #endregion
    }
}

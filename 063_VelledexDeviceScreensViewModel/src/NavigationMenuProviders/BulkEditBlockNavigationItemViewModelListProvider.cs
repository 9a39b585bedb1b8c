/*
 * Builds the bulk-edit navigation menu, making at most one item per block. For each block it
 * resolves the top-level functional group's UID and reads its items. It takes the first layout
 * that was read successfully. When that layout is a summary, it builds a label, a path, help text
 * and a creation specifier, and the inherited factory turns these into the item. Blocks whose UID
 * or items can't be read, or whose first layout isn't a summary, are skipped. An exception ends
 * the loop and is logged, and the items built so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core.Providers;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.ViewModel.Specifiers;

namespace Velledex.DeviceScreens.ViewModel.NavigationMenuProviders
{
    /// <summary>
    /// Only list creation is overridden; the constructor hands everything to the base, which
    /// supplies the factory and logger used below.
    /// </summary>
    public class BulkEditBlockNavigationItemViewModelListProvider : BlockNavigationItemViewModelListProvider
    {
        public BulkEditBlockNavigationItemViewModelListProvider(INavigationItemViewModelFactory navigationItemViewModelFactory, ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory, ILogger logger) : base(navigationItemViewModelFactory, compareNavigationItemViewModelFactory, logger)
        {
        }

        public override IEnumerable<INavigationItemViewModel> CreateNavigationItemList(IBuildMenuListSpecifier specifier, IEnumerable<IBlockMenuInformation> blockMenuInformationList, string rootMenuLabel, string navigationItemPath, Velledex.DeviceScreens.Interfaces.DeviceMenu menu, ISaveCancelServices saveCancelServices)
        {
            var menuList = new List<INavigationItemViewModel>();
            try
            {
                foreach (var blockMenuInformation in blockMenuInformationList)
                {
                    INavigationItemViewModel vm = null;
                    // A failed UID lookup skips this block without adding anything.
                    var topLevelFunctionalGroupUid = blockMenuInformation.TopLevelFunctionalGroup.GetUid();
                    if (!topLevelFunctionalGroupUid.Status.IsSuccessful)
                    {
                        continue;
                    }

                    var uidItems = topLevelFunctionalGroupUid.Data.GetItems();
                    if (uidItems.Status.IsSuccessful)
                    {
                        // Failed items are dropped before taking the first, so the first
                        // successful layout is used; an empty list yields null, which fails the
                        // IUidLayout test below.
                        var uidLayoutList = uidItems.ItemsList.Where(i => i.Status.IsSuccessful).Select(i => i.Data).ToList();
                        var firstUidLayout = uidLayoutList.FirstOrDefault();

                        if (firstUidLayout is IUidLayout)
                        {
                            string typeName;
                            var label = string.Empty;
                            if (firstUidLayout is IUidLayoutSummary)
                            {
                                var labelResult = ((IUidLayoutSummary)firstUidLayout).GetLabel();
                                if (labelResult.Status.IsSuccessful)
                                {
                                    // For example, label "Pressure", type name "AI" and index 2
                                    // give "Pressure (AI2)".
                                    label = string.Format("{0} ({1}{2})", labelResult.Data, GetBlockTypeName(blockMenuInformation.BlockType), blockMenuInformation.BlockIndex);
                                }
                                else
                                {
                                    // Without a label, falls back to the type name followed by the
                                    // index, e.g. "AI2".
                                    typeName = GetBlockTypeName(blockMenuInformation.BlockType);
                                    label = $"{typeName}{(blockMenuInformation.BlockIndex)}";
                                }

                                // Add 'Help' info text view model to the Navigation view model list
                                var helpInfo = string.Empty;
                                var helpResult = ((IUidLayoutSummary)firstUidLayout).GetHelp();
                                if (helpResult.Status.IsSuccessful)
                                {
                                    // Help text stays empty when the lookup fails.
                                    helpInfo = helpResult.Data;
                                }

                                var nodeID = ((IUidLayoutSummary)firstUidLayout).GetNodeId();
                                var uidNodeSpecifier = new DeviceScreens.ViewModel.Specifiers.UidNodeSpecifier(topLevelFunctionalGroupUid.Data);

                                var parameterListProvider = new BlockParameterListProvider(blockMenuInformation.Block);

                                // Appends the label and a backslash to the parent path, e.g.
                                // "Root\" and "AI2" give "Root\AI2\", so deeper items nest under
                                // this one.
                                var navigationItemPathParam = $"{navigationItemPath}{label}\\";

                                var navVmSpecifier = new BulkEditNavigationItemVmCreationSpecifier(uidNodeSpecifier, parameterListProvider,
                                    label, navigationItemPathParam, specifier.LayoutFormat,
                                    (IUidLayoutSummary)firstUidLayout, NavigationItemViewModelFactory, specifier.ErrorHandler, specifier.Messenger,
                                    rootMenuLabel, menu, saveCancelServices, specifier.DeviceNodeModelHandler,
                                    helpInfo, nodeID);

                                vm = NavigationItemViewModelFactory.CreateViewModel(navVmSpecifier);
                            }
                        }
                    }

                    // vm stays null in every skipped case, so those blocks add nothing to the
                    // menu.
                    if (vm != null)
                    {
                        menuList.Add(vm);
                    }
                }
            }
            catch (Exception exception)
            {
                // Nothing is rethrown, so callers receive whatever items were built before the
                // failure.
                var logEntry = new LogEntry(
               message: "An exception occurred while processing the CreateNavigationItemList for Default",
               categoriesToLog: new List<string> { "DeviceScreen" },
               severity: TraceEventType.Error);

                // The caught exception travels with the entry under the "Exception" key.
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }

            // The list is never null; it is empty when no block qualified or the first block
            // failed.
            return menuList;
        }
    }
}

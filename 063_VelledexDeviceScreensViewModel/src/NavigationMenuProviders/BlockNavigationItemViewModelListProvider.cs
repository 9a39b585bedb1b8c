/*
 * Builds one navigation menu entry per device block, labelling it with the block's label and a
 * type suffix and attaching the block's top-level layout. CreateNavigationItemList walks the block
 * list in order and resolves each block's top-level functional group through two calls that return
 * result wrappers. It skips, without logging, any block whose lookups fail or whose first
 * successful item is not a layout. The Compare menu gets its view model from the compare factory;
 * every other menu goes through the regular factory via a creation specifier. An exception ends
 * the loop and is logged, and the entries built so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.NavigationMenuProviders
{
    public class BlockNavigationItemViewModelListProvider : IBlockNavigationItemViewModelListProvider
    {
        #region Fields

        private readonly INavigationItemViewModelFactory navigationItemViewModelFactory;
        /// <summary>
        /// Used only when the requested menu is DeviceMenu.Compare.
        /// </summary>
        private readonly ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory;
        private readonly ILogger logger;

        #endregion 

        #region Constructors

        public BlockNavigationItemViewModelListProvider(INavigationItemViewModelFactory navigationItemViewModelFactory
            , ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory
            , ILogger logger)
        {
            // The regular factory serves every non-Compare menu, and the logger is needed in the
            // exception path of CreateNavigationItemList.
            if(navigationItemViewModelFactory == null) 
                throw new ArgumentNullException("navigationItemViewModelFactory");
            if (logger == null)
                throw new ArgumentNullException("logger");

            this.navigationItemViewModelFactory = navigationItemViewModelFactory;
            this.compareNavigationItemViewModelFactory = compareNavigationItemViewModelFactory;
            this.logger = logger;
        }

        #endregion  

        #region Properties

        /// <summary>
        /// Protected accessors let subclasses that override the virtual CreateNavigationItemList
        /// reuse the injected factory and logger.
        /// </summary>
        protected INavigationItemViewModelFactory NavigationItemViewModelFactory
        {
            get { return navigationItemViewModelFactory; }
        }

        protected ILogger Logger
        {
            get { return logger; }
        }


        #endregion Properties

        #region Public Methods

        // ReSharper disable once CyclomaticComplexity
        public virtual IEnumerable<INavigationItemViewModel> CreateNavigationItemList(
            IBuildMenuListSpecifier specifier
            , IEnumerable<IBlockMenuInformation> blockMenuInformationList
            , string rootMenuLabel
            , string navigationItemPath
            , DeviceMenu menu
            , ISaveCancelServices saveCancelServices)
        {
            // Created outside the try so that entries added before an exception are still
            // returned.
            List<INavigationItemViewModel> navigationItemList = new List<INavigationItemViewModel>();
            try
            {
                foreach (var blockMenuInformation in blockMenuInformationList)
                {
                    INavigationItemViewModel navigationItemViewModel = null;
 
                    // GetUid returns a result wrapper; on an unsuccessful status the block is left
                    // out of the menu with no log entry.
                    var topLevelFunctionalGroupResult = blockMenuInformation.TopLevelFunctionalGroup.GetUid();
                    if (!topLevelFunctionalGroupResult.Status.IsSuccessful)
                    {
                        continue;
                    }

                    string navigationItemLabel;
                    string blockNavigationItemPath;
                    NodeId nodeId = null;

                    string blockTypeSuffix = string.Empty;
                    // BlockType is formatted through the enum's ToString, so the suffix uses the
                    // member name rather than the localized text from GetBlockTypeName. For
                    // example, a Function block with index 2 gets "(Function2)", while a Resource
                    // block gets "(Resource)" with no index.
                    if (blockMenuInformation.BlockType != BlockInfoManager.BlockTypeEnum.Resource)
                    {
                            blockTypeSuffix = string.Format("({0}{1})", blockMenuInformation.BlockType, blockMenuInformation.BlockIndex);
                    }
                    else
                    {
                            blockTypeSuffix = string.Format("({0})", blockMenuInformation.BlockType);
                    }

                    var blockListResult = topLevelFunctionalGroupResult.Data.GetItems();
                    if (!blockListResult.Status.IsSuccessful)
                    {
                        continue;
                    }

                    // Unsuccessful items are dropped and the first successful one is taken; if
                    // none succeed the result is null and the block is skipped below.
                    var topLevelFunctionalGroup = blockListResult.ItemsList
                        .Where(r => r.Status.IsSuccessful)
                        .Select(r => r.Data)
                        .ToList().FirstOrDefault();

                    // Both factory paths cast this item to IUidLayout, so anything that does not
                    // implement it is skipped here.
                    if (topLevelFunctionalGroup == null || !(topLevelFunctionalGroup is IUidLayout))
                    {
                        continue;
                    }

                    // With only a default branch, every menu builds the same label and path. For
                    // example, label "Pressure" with suffix "(Transducer1)" gives "Pressure
                    // (TRANSDUCER1)". The path is navigationItemPath with that label and a
                    // backslash appended directly, so any separator before the label must already
                    // be in navigationItemPath.
                    switch(menu)
                    {
                        default:
                        {
                            navigationItemLabel = string.Format("{0} {1}", blockMenuInformation.BlockLabel, blockTypeSuffix.ToUpper());
                            blockNavigationItemPath = navigationItemPath + navigationItemLabel + "\\";
                            nodeId = null;

                            // nodeId stays null unless the layout also implements
                            // IUidLayoutSummary; it is passed on only in the non-Compare branch.
                            var uidLayoutSummary = topLevelFunctionalGroup as IUidLayoutSummary;
                            if (uidLayoutSummary != null)
                            {
                                nodeId = uidLayoutSummary.GetNodeId();
                            }
                            break;
                        }
                    }

              

                    switch (menu)
                    {

                        case DeviceMenu.Compare:
                            {
                                // The compare factory receives a two-item list holding the same
                                // layout twice, and the label is passed both as the first and the
                                // third argument.
                                var uidLayoutList = new List<IUidLayout>() { (IUidLayout)topLevelFunctionalGroup, (IUidLayout)topLevelFunctionalGroup };
                                navigationItemViewModel =  this.compareNavigationItemViewModelFactory.CreateViewModel(navigationItemLabel,
                                    blockNavigationItemPath,
                                    navigationItemLabel,
                                    uidLayoutList,
                                    specifier.ErrorHandler,
                                    specifier.Messenger,
                                    saveCancelServices,
                                    specifier.DeviceNodeModelHandler,
                                    blockMenuInformation.BlockHelp);
                                break;
                            }
                        default:
                            {
                                // The specifier bundles the label, path, layout, root label, menu,
                                // node id and this provider's regular factory together with the
                                // error handler, messenger and node model handler taken from the
                                // caller's specifier.
                                var navigationItemSpecifier = new NavigationItemVmCreationSpecifier(
                                navigationItemLabel,
                                blockNavigationItemPath,
                                specifier.LayoutFormat,
                                (IUidLayout) topLevelFunctionalGroup,
                                this.navigationItemViewModelFactory,
                                specifier.ErrorHandler,
                                specifier.Messenger,
                                rootMenuLabel,
                                menu,
                                saveCancelServices,
                                specifier.DeviceNodeModelHandler,
                                blockMenuInformation.BlockHelp,
                                nodeId
                                );
                                navigationItemViewModel = this.navigationItemViewModelFactory.CreateViewModel(navigationItemSpecifier);
                                break;
                            }
                    }
                    

                   

                    // A null returned by either factory is left out, so the list holds only
                    // created view models.
                    if (navigationItemViewModel != null)
                    {
                        navigationItemList.Add(navigationItemViewModel);
                    }
                }

             }
            catch (Exception ex)
            {
                // The entry is logged under the "DeviceScreen" category at Error level, with the
                // exception stored in ExtendedProperties. The exception is not rethrown, so a
                // caller receives a partial list the same way it would receive a complete one.
                var logEntry = new LogEntry("An exception occurred while processing the CreateNavigationItemList for Default",
                new List<string>() { "DeviceScreen" }, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
            }
            

            return navigationItemList;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps a block type to its localized resource name: Resource, Transducer and Function each
        /// get a string from DeviceScreenResource, while Undefined, Display, Diagnostic and any
        /// other value yield an empty string.
        /// </summary>
        protected string GetBlockTypeName(BlockInfoManager.BlockTypeEnum blockTypeEnum)
        {
            string blockTypeName = string.Empty;

            switch (blockTypeEnum)
            {
                case BlockInfoManager.BlockTypeEnum.Resource:
                    blockTypeName = DeviceScreenResource.ResourceBlockType;
                    break;

                case BlockInfoManager.BlockTypeEnum.Transducer:
                    blockTypeName = DeviceScreenResource.TransducerBlockType;
                    break;

                case BlockInfoManager.BlockTypeEnum.Function:
                    blockTypeName = DeviceScreenResource.FunctionBlockType;
                    break;
 
                case BlockInfoManager.BlockTypeEnum.Undefined:
                case BlockInfoManager.BlockTypeEnum.Display:
                case BlockInfoManager.BlockTypeEnum.Diagnostic:
                   break;

                default:
                    break;
            }

            return blockTypeName;
        }


        #endregion Private Methods
    }
}

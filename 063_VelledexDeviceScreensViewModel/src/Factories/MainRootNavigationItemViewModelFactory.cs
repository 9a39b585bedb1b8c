/*
 * Builds the root navigation view models for device screens in three flavours: normal, compare and
 * bulk edit. Each flavour comes either as a flat top-level menu or as a block-based menu with one
 * child view model per block. The Create...BasedViewModel methods look up a root factory keyed by
 * DeviceMenu in one of four dictionaries and hand the call on to it. The Create...MenuViewModel
 * methods build the concrete view models directly from a menu item. Every view model built
 * receives the builders, factory, logger and event aggregator given to the constructor, plus a
 * backslash-terminated path label made from its own label and its parent's.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.DeviceUI.BulkEdit.Common.Behavior;

namespace Velledex.DeviceScreens.ViewModel.Factories
{
    public class MainRootNavigationItemViewModelFactory : IMainRootNavigationItemViewModelFactory
    {
        /// <summary>
        /// Menu item list builder passed to the normal and block view models; it is also given to
        /// the bulk edit root factory that the BlockNavigationItemViewModelListProvider setter
        /// creates.
        /// </summary>
        INavigationMenuItemListBuilder _navigationMenuItemListBuilder;
        ILogger _logger;

        /// <summary>
        /// Builder and factory used only for compare view models; the constructor does not
        /// null-check either one, so they can be null here.
        /// </summary>
        ICompareNavigationMenuItemListBuilder _compareNavigationMenuItemListBuilder;
        ICompareNavigationItemViewModelFactory _compareNavigationItemViewModelFactory;
        /// <summary>
        /// Root factories for normal top-level trees, keyed by DeviceMenu.
        /// CreateTopLevelBasedViewModel reads this with the indexer, so a menu that has no entry
        /// throws KeyNotFoundException.
        /// </summary>
        Dictionary<DeviceMenu, IRootNavigationItemViewModelFactory> _rootFactoryDictionary = new Dictionary<DeviceMenu, IRootNavigationItemViewModelFactory>();
        /// <summary>
        /// Root factories for compare top-level trees, read by CreateCompareTopLevelBasedViewModel
        /// with the indexer, so a missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<DeviceMenu, ICompareRootNavigationItemViewModelFactory> _rootCompareFactoryDictionary = new Dictionary<DeviceMenu, ICompareRootNavigationItemViewModelFactory>();

        /// <summary>
        /// Separate builder used only for bulk edit view models, so the menus it lists can differ
        /// from those of _navigationMenuItemListBuilder.
        /// </summary>
        INavigationMenuItemListBuilder _bulkEditNavigationMenuItemListBuilder;
        /// <summary>
        /// Root factories for bulk edit block trees. The only entry the shown code adds is
        /// DeviceMenu.BulkEdit, and it is added the first time
        /// BlockNavigationItemViewModelListProvider is set.
        /// </summary>
        Dictionary<DeviceMenu, IRootNavigationItemViewModelFactory> _rootBulkEditFactoryDictionary = new Dictionary<DeviceMenu, IRootNavigationItemViewModelFactory>();
        /// <summary>
        /// Root factories for compare block trees, read by CreateCompareBlockBasedViewModel; a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<DeviceMenu, ICompareRootNavigationItemViewModelFactory> _rootCompareBlockFactoryDictionary = new Dictionary<DeviceMenu, ICompareRootNavigationItemViewModelFactory>();

        /// <summary>
        /// Passed only to the CompareUidNavigationItemViewModel children built in
        /// CreateCompareBlockTopLevelMenuViewModel; the constructor does not null-check it.
        /// </summary>
        IUidItemListProvider _uidItemListProvider;
        /// <summary>
        /// Item factory shared by nearly every view model built here, including the bulk edit root
        /// factory.
        /// </summary>
        INavigationItemViewModelFactory _navigationItemViewModelFactory;
        /// <summary>
        /// Exposes the same factory instance that was passed to the constructor, so callers and the
        /// view models built here use one shared factory.
        /// </summary>
        public INavigationItemViewModelFactory NavigationItemViewModelFactory
        {
            get { return _navigationItemViewModelFactory; }
        }


        /// <summary>
        /// Passed into the compare view models, the bulk edit and block children, and the Uid root;
        /// the constructor does not null-check it.
        /// </summary>
        IEventAggregator _eventAggregator;

        /// <summary>
        /// Starts out null and is filled only through the setter below, which also registers the
        /// bulk edit root factory.
        /// </summary>
        IBlockNavigationItemViewModelListProvider _blockNavigationItemViewModelListProvider = null;
        public IBlockNavigationItemViewModelListProvider BlockNavigationItemViewModelListProvider
        {
            get { return _blockNavigationItemViewModelListProvider; }
            // The setter has a side effect: it stores the provider and, on the first call only,
            // registers the BulkEdit root factory. CreateBlockBasedViewModel with
            // DeviceMenu.BulkEdit therefore works only after this property has been set at least
            // once.
            set
            {
                _blockNavigationItemViewModelListProvider = value;

                // The early return keeps Dictionary.Add from throwing on a duplicate key when the
                // property is set again. On a later set the field is updated, but the factory that
                // is already registered is not rebuilt with the new provider.
                if (_rootBulkEditFactoryDictionary.ContainsKey(DeviceMenu.BulkEdit))
                { return; }

                // The new root factory captures the builder, item factory and logger stored by the
                // constructor, so all three are already assigned when this runs.
                _rootBulkEditFactoryDictionary.Add(DeviceMenu.BulkEdit, new BulkEditBlockRootNavigationItemViewModelFactory(
                    _navigationMenuItemListBuilder, _blockNavigationItemViewModelListProvider, _navigationItemViewModelFactory, _logger));
            }
        }
        /// <summary>
        /// Stores the shared collaborators. Only the item factory, the two item list builders and
        /// the logger are checked, and each of these throws ArgumentNullException when null. The
        /// compare builder and factory, the Uid item list provider and the event aggregator are
        /// stored as given.
        /// </summary>
        public MainRootNavigationItemViewModelFactory(
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationMenuItemListBuilder bulkEditNavigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ICompareNavigationMenuItemListBuilder compareNavigationMenuItemListBuilder,
            ICompareNavigationItemViewModelFactory compareNavigationItemViewModelFactory,
            IUidItemListProvider uidItemListProvider,
            ILogger logger,
            IEventAggregator eventAggregator)
        {
            if (navigationItemViewModelFactory == null)
            { throw new ArgumentNullException("navigationItemViewModelFactory"); }
            if (navigationMenuItemListBuilder == null)
            { throw new ArgumentNullException("navigationMenuItemListBuilder"); }
            if (bulkEditNavigationMenuItemListBuilder == null)
            { throw new ArgumentNullException("bulkEditNavigationMenuItemListBuilder"); }
            if (logger == null)
            { throw new ArgumentNullException("logger"); }

            _navigationItemViewModelFactory = navigationItemViewModelFactory;
            _navigationMenuItemListBuilder = navigationMenuItemListBuilder;

            _compareNavigationItemViewModelFactory = compareNavigationItemViewModelFactory;
            _compareNavigationMenuItemListBuilder = compareNavigationMenuItemListBuilder;

            _bulkEditNavigationMenuItemListBuilder = bulkEditNavigationMenuItemListBuilder;
            _uidItemListProvider = uidItemListProvider;
            _logger = logger;

            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Builds a normal top-level root by delegating to the factory registered for deviceMenu.
        /// </summary>
        public INavigationItemViewModel CreateTopLevelBasedViewModel(
            string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            IRendererBehavior rendererBehavior)
        {
            // The path label is the label with a trailing backslash, so "Setup" becomes "Setup\";
            // child paths are built by appending to this string.
            string pathSeparatedLabel = label + "\\";
            // The arguments go to the root factory with isHighLatency ahead of isExpanded, which
            // is a different order from this method's own parameters.
            return _rootFactoryDictionary[deviceMenu].CreateItemViewModel(
                label,
                pathSeparatedLabel,
                rootNavigationMenuSpecifier,
                errorHandler,
                messenger,
                isHighLatency,
                isExpanded,
                deviceMenu,
                saveCancelServices,
                displayAreaViewModelFactory,
                nodeModelHandler,
                nodeViewConfigureRootMenuBuilder,
                help,
                rendererBehavior
                );
        }

        /// <summary>
        /// Creates the compare top level based view model.
        /// </summary>
        public INavigationItemViewModel CreateCompareTopLevelBasedViewModel(
            string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            Protocol deviceProtocol,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareNodeModelHandler compareNodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            ICompareRendererBehavior compareRendererBehavior)
        {
            // Same path rule as the normal variant: label followed by a backslash.
            string pathSeparatedLabel = label + "\\";
            // Unlike the normal variant, the protocol and the shared event aggregator are passed
            // on to the compare root factory.
            return _rootCompareFactoryDictionary[deviceMenu].CreateCompareItemViewModel(
                label,
                pathSeparatedLabel,
                rootNavigationMenuSpecifier,
                errorHandler,
                messenger,
                deviceProtocol,
                isHighLatency,
                isExpanded,
                deviceMenu,
                saveCancelServices,
                displayAreaViewModelFactory,
                compareNodeModelHandler,
                nodeViewConfigureRootMenuBuilder,
                help,
                compareRendererBehavior,
                _eventAggregator
                );
        }

        /// <summary>
        /// Builds a bulk edit block root through _rootBulkEditFactoryDictionary. For
        /// DeviceMenu.BulkEdit this needs BlockNavigationItemViewModelListProvider to have been set
        /// first; otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        public INavigationItemViewModel CreateBlockBasedViewModel(
            string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            IRendererBehavior rendererBehavior)
        {
            // Path label is the label plus a trailing backslash, the same rule as the other roots.
            string pathSeparatedLabel = label + "\\";
            // Takes the same arguments in the same order as CreateTopLevelBasedViewModel; only the
            // dictionary that supplies the factory is different.
            return _rootBulkEditFactoryDictionary[deviceMenu].CreateItemViewModel(
                label,
                pathSeparatedLabel,
                rootNavigationMenuSpecifier,
                errorHandler,
                messenger,
                isHighLatency,
                isExpanded,
                deviceMenu,
                saveCancelServices,
                displayAreaViewModelFactory,
                nodeModelHandler,
                nodeViewConfigureRootMenuBuilder,
                help,
                rendererBehavior
                );
        }

        /// <summary>
        /// Creates the compare block based view model.
        /// </summary>
        public INavigationItemViewModel CreateCompareBlockBasedViewModel(
            string label,
            DeviceMenu deviceMenu,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            Protocol deviceProtocol,
            bool isExpanded,
            bool isHighLatency,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareNodeModelHandler compareNodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            string help,
            ICompareRendererBehavior compareRendererBehavior)
        {
            // Path label is the label plus a trailing backslash.
            string pathSeparatedLabel = label + "\\";
            // Delegates to the compare block factory registered for deviceMenu and passes the
            // shared event aggregator along, as the compare top-level variant does.
            return _rootCompareBlockFactoryDictionary[deviceMenu].CreateCompareItemViewModel(
                label,
                pathSeparatedLabel,
                rootNavigationMenuSpecifier,
                errorHandler,
                messenger,
                deviceProtocol,
                isHighLatency,
                isExpanded,
                deviceMenu,
                saveCancelServices,
                displayAreaViewModelFactory,
                compareNodeModelHandler,
                nodeViewConfigureRootMenuBuilder,
                help,
                compareRendererBehavior,
                _eventAggregator
                );
        }

        /// <summary>
        /// Builds a Uid-based root directly from a device top-level menu item, with no dictionary
        /// lookup. The label, functional group, menu source type, name and help all come from the
        /// item.
        /// </summary>
        public INavigationItemViewModel CreateTopLevelMenuViewModel(
            IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior)
        {

            // For example, an item labelled "Diagnostics" gets the path "Diagnostics\".
            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";
            // The item's LayoutStyle is mapped to a LayoutFormat first; a style with no mapping
            // falls back to LayoutFormat.Default and is logged.
            return new UidRootNavigationItemViewModel(
                topLevelMenuItem.Label, pathSeparatedLabel, topLevelMenuItem.TopLevelFunctionalGroup,
                ConvertLayoutStylesToFormat(topLevelMenuItem.Layout), rendererBehavior, topLevelMenuItem.MenuSourceType,
                _navigationMenuItemListBuilder,
                _navigationItemViewModelFactory, _logger,
                errorHandler, messenger,
                isExpanded, topLevelMenuItem.Name,
                saveCancelServices, displayAreaViewModelFactory ,nodeModelHandler, topLevelMenuItem.Help, _eventAggregator);
        }

        /// <summary>
        /// Builds an empty placeholder root for a generic top-level item. The layout is always Tabs
        /// and the menu source type is always FunctionalGroup, whatever the item itself specifies.
        /// </summary>
        public INavigationItemViewModel CreateEmptyTopLeveItemViewModel(
            ITopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior)
        {
            // Despite its name, this variable holds the backslash-terminated path label, not the
            // item's Name; topLevelMenuItem.Name is passed separately below.
            string name = topLevelMenuItem.Label + "\\";

            // Only the label, name and help are read from the item here; everything else comes
            // from the arguments and the shared fields.
            return new EmptyRootNavigationItemViewModel(
            topLevelMenuItem.Label,
            name,
            LayoutFormat.Tabs,
            topLevelMenuItem.Name,
            MenuSourceType.FunctionalGroup,
            _navigationMenuItemListBuilder,
            _navigationItemViewModelFactory,
            _logger,
            errorHandler, messenger,
            isExpanded,
            saveCancelServices,
            displayAreaViewModelFactory,
            nodeModelHandler,
            rendererBehavior,
            topLevelMenuItem.Help);
        }

        /// <summary>
        /// Creates the compare top level menu view model.
        /// </summary>
        public INavigationItemViewModel CreateCompareTopLevelMenuViewModel(
            IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior)
        {
            // The path label is built the same way as for the non-compare top-level menu.
            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";

            // TopLevelFunctionalGroup is passed twice, once in each of two adjacent argument
            // positions. The compare builder and factory are passed along with the normal list
            // builder, and no layout conversion happens here.
            return new CompareUidRootNavigationItemViewModel(
                topLevelMenuItem.Label, pathSeparatedLabel, topLevelMenuItem.TopLevelFunctionalGroup, topLevelMenuItem.TopLevelFunctionalGroup,
                _compareNavigationItemViewModelFactory, _compareNavigationMenuItemListBuilder, topLevelMenuItem.MenuSourceType,
                _logger,
                errorHandler, messenger,
                deviceProtocol,
                isExpanded,
                saveCancelServices, displayAreaViewModelFactory ,nodeModelHandler, compareRendererBehavior, _navigationMenuItemListBuilder, topLevelMenuItem.Help, _eventAggregator);
        }

        /// <summary>
        /// Creates the bulk edit top level menu view model.
        /// </summary>
        public INavigationItemViewModel CreateBulkEditTopLevelMenuViewModel(IDeviceTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            IParameterModelListProvider parameterModelListProvider,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler)
        {
            // Path label is the item label plus a backslash.
            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";

            // Builds a fresh bulk edit renderer behavior for this call. The first argument is the
            // constant true, and the three Should... flags are copied from the item's own
            // RendererBehavior, so that property must not be null.
            IBulkEditRendererBehavior rendererBehavior = new BulkEditRendererBehavior(true, topLevelMenuItem.RendererBehavior.ShouldAllowValueOutOfRangeInputs, 
                topLevelMenuItem.RendererBehavior.ShouldAllowUserMethodsToRun, topLevelMenuItem.RendererBehavior.ShouldAllowUipsToRun);

            // The parameter list comes from topLevelMenuItem.ParameterListProvider, and menus are
            // listed through the bulk edit builder rather than the normal one.
            return new BulkEditBlockNavigationItemViewModel(
                topLevelMenuItem.Label, pathSeparatedLabel, topLevelMenuItem.TopLevelFunctionalGroup, topLevelMenuItem.ParameterListProvider,
                _bulkEditNavigationMenuItemListBuilder, _navigationItemViewModelFactory,
                topLevelMenuItem.MenuSourceType,
                ConvertLayoutStylesToFormat(topLevelMenuItem.Layout),
                _logger,
                errorHandler, messenger,
                isExpanded, topLevelMenuItem.Name,
                saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, topLevelMenuItem.Help, rendererBehavior, _eventAggregator);
        }

        /// <summary>
        /// Maps LayoutStyle to LayoutFormat one case at a time. Automatic maps to Default and
        /// TabStyle to Tabs; the other handled styles map to the LayoutFormat of the same or
        /// matching name.
        /// </summary>
        private LayoutFormat ConvertLayoutStylesToFormat(LayoutStyle layoutStyle)
        {
            // Default is set up front, so a style that no case handles still returns a valid
            // format instead of throwing.
            LayoutFormat layoutFormat = LayoutFormat.Default;

            switch (layoutStyle)
            {
                case LayoutStyle.Automatic:
                    layoutFormat = LayoutFormat.Default;
                    break;

                case LayoutStyle.Classic:
                    layoutFormat = LayoutFormat.Classic;
                    break;

                case LayoutStyle.Ribbon:
                    layoutFormat = LayoutFormat.Ribbon;
                    break;

                case LayoutStyle.OverPress:
                    layoutFormat = LayoutFormat.OverPress;
                    break;

                case LayoutStyle.Scroll:
                    layoutFormat = LayoutFormat.Scroll;
                    break;

                case LayoutStyle.TabStyle:
                    layoutFormat = LayoutFormat.Tabs;
                    break;

                case LayoutStyle.Menu:
                    layoutFormat = LayoutFormat.Menu;
                    break;

                case LayoutStyle.WizardStyle:
                    layoutFormat = LayoutFormat.Wizard;
                    break;

                case LayoutStyle.Classic_Stretch:
                    layoutFormat = LayoutFormat.Classic_Stretch;
                    break;

                case LayoutStyle.BulkEdit:
                    layoutFormat = LayoutFormat.BulkEdit;
                    break;

                // An unmapped style is logged at Information level and the method returns Default.
                // For example, a new LayoutStyle value would render as Default and leave one log
                // line naming that value.
                default:
                    string message = string.Format("Unhandled LayoutStyle to LayoutFormat mapping for layoutStyle: {0}", layoutStyle);
                    _logger.Log(new LogEntry(message, TraceEventType.Information));
                    break;
            }

            return layoutFormat;
        }

        /// <summary>
        /// Builds a block root whose children are one BlockNavigationItemViewModel per block in
        /// topLevelMenuItem.Items, in enumeration order. If Items is empty, the root is built with
        /// an empty child list.
        /// </summary>
        public INavigationItemViewModel CreateBlockTopLevelMenuViewModel(IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            IRendererBehavior rendererBehavior)
        {
            // Block paths nest under this one: a root "Device" with a block "Block1" gives
            // "Device\Block1\".
            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";

            List<INavigationItemViewModel> blockItems = new List<INavigationItemViewModel>();
            // Only the first block can start selected. With isExpanded true and three blocks the
            // flags are true, false, false; with isExpanded false, every block gets false.
            bool useSelected = isExpanded;
            foreach (IBlockMenuItem blockMenuItem in topLevelMenuItem.Items)
            {
                string blockPathSeparatedLabel = pathSeparatedLabel + blockMenuItem.Label + "\\";

                // Each block reads its layout, source type, functional group and help from the
                // block item, but receives the top-level item's Name rather than a block-specific
                // one.
                INavigationItemViewModel navigationItemViewModel = new BlockNavigationItemViewModel(
                    blockMenuItem.Label,
                    blockPathSeparatedLabel,
                    blockMenuItem.TopLevelFunctionalGroup,
                    ConvertLayoutStylesToFormat(blockMenuItem.MenuLayout),
                    blockMenuItem.MenuSourceType,
                    _navigationMenuItemListBuilder, _navigationItemViewModelFactory,
                    _logger,
                    errorHandler, messenger,
                    useSelected, topLevelMenuItem.Name,
                    saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, blockMenuItem.Help, rendererBehavior, _eventAggregator);

                // Cleared after the first block is built, so no block after the first starts
                // selected.
                useSelected = false;

                blockItems.Add(navigationItemViewModel);
            }

            // The root receives the same renderer behavior that was given to every child block.
            return new BlockRootNavigationItemViewModel(topLevelMenuItem.Label, pathSeparatedLabel, 
                rendererBehavior, topLevelMenuItem.Name,
                blockItems, _navigationMenuItemListBuilder,
                _navigationItemViewModelFactory, _logger,
                errorHandler, messenger,
                isExpanded,
                saveCancelServices, displayAreaViewModelFactory, nodeModelHandler , topLevelMenuItem.Help);
        }

        /// <summary>
        /// Creates the compare block top level menu view model.
        /// </summary>
        public INavigationItemViewModel CreateCompareBlockTopLevelMenuViewModel(IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior)
        {
            // Builds a compare block root with one CompareUidNavigationItemViewModel per block.
            // These children receive no expansion flag, layout format or display area factory;
            // only the root receives those.
            List<INavigationItemViewModel> compareBlockItems = new List<INavigationItemViewModel>();

            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";

            foreach (IBlockMenuItem blockMenuItem in topLevelMenuItem.Items)
            {
                // Path nesting is the same as in CreateBlockTopLevelMenuViewModel: the root path
                // plus the block label plus a backslash.
                string blockPathSeparatedLabel = pathSeparatedLabel + blockMenuItem.Label + "\\";
                // The list holds the block's UidLayout twice, so it always has two entries that
                // refer to the same layout object.
                IList<IUidLayout> uidLayoutList = new List<IUidLayout> { blockMenuItem.UidLayout, blockMenuItem.UidLayout };
                // The block type key is the upper-cased BlockType name followed by the block
                // index, with no separator; for example, a type named "Ai" at index 1 gives "AI1".
                string blockType = blockMenuItem.BlockItem.BlockType.ToString().ToUpper() + blockMenuItem.BlockItem.BlockIndex.ToString();

                // Compare children draw their items through _uidItemListProvider, not through a
                // menu item list builder tied to a functional group.
                INavigationItemViewModel navigationItemViewModel = new CompareUidNavigationItemViewModel(
                    blockMenuItem.Label,
                    blockPathSeparatedLabel,
                    blockType,
                    uidLayoutList,
                    _uidItemListProvider,
                    _compareNavigationItemViewModelFactory,
                    _logger,
                    errorHandler, messenger,
                    saveCancelServices, nodeModelHandler, _navigationMenuItemListBuilder, blockMenuItem.Help, _eventAggregator);

                // Children are added in the order in which the block items are enumerated.
                compareBlockItems.Add(navigationItemViewModel);
            }

            // The compare renderer behavior and the event aggregator go only to the root; the
            // children shown here receive neither the renderer behavior nor the display area
            // factory.
            return new CompareBlockRootNavigationItemViewModel(topLevelMenuItem.Label, pathSeparatedLabel,topLevelMenuItem.Name,
                compareBlockItems, _navigationMenuItemListBuilder,
                _navigationItemViewModelFactory,_logger,
                errorHandler,  messenger,
                isExpanded,
                saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, compareRendererBehavior, topLevelMenuItem.Help, _eventAggregator);
        }

        /// <summary>
        /// Creates the bulk edit block top level menu view model.
        /// </summary>
        public INavigationItemViewModel CreateBulkEditBlockTopLevelMenuViewModel(IBlockTopLevelMenuItem topLevelMenuItem,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler)
        {
            // Builds a bulk edit block root whose children are
            // BulkEditBlockNavigationItemViewModel instances, one per block, each working on that
            // block's own parameter list provider.
            string pathSeparatedLabel = topLevelMenuItem.Label + "\\";
            List<INavigationItemViewModel> blockItems = new List<INavigationItemViewModel>();

            // Same selection rule as the normal block menu: only the first block takes isExpanded,
            // and every later block gets false.
            bool useSelected = isExpanded;
            foreach (IBlockMenuItem blockMenuItem in topLevelMenuItem.Items)
            {
                // using custom renderer behaviour
                IBulkEditRendererBehavior rendererBehavior = new BulkEditRendererBehavior(true, topLevelMenuItem.RendererBehavior.ShouldAllowValueOutOfRangeInputs,
                topLevelMenuItem.RendererBehavior.ShouldAllowUserMethodsToRun, topLevelMenuItem.RendererBehavior.ShouldAllowUipsToRun);

                // Produces the same nested path form, for example "Device\Block2\".
                string blockPathSeparatedLabel = pathSeparatedLabel + blockMenuItem.Label + "\\";


                // Each block uses the bulk edit builder and reads its parameters from
                // blockMenuItem.BlockItem.ParameterListProvider, so BlockItem must be set on every
                // block.
                INavigationItemViewModel navigationItemViewModel = new BulkEditBlockNavigationItemViewModel(
                    blockMenuItem.Label,
                    blockPathSeparatedLabel,
                    blockMenuItem.TopLevelFunctionalGroup,
                    blockMenuItem.BlockItem.ParameterListProvider,
                    _bulkEditNavigationMenuItemListBuilder, _navigationItemViewModelFactory,
                    blockMenuItem.MenuSourceType,
                    ConvertLayoutStylesToFormat(blockMenuItem.MenuLayout),
                     _logger,
                    errorHandler, messenger,
                    useSelected, topLevelMenuItem.Name,
                    saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, blockMenuItem.Help, rendererBehavior, _eventAggregator);

                // Cleared after the first block, so only one block can start selected.
                useSelected = false;

                blockItems.Add(navigationItemViewModel);
            }

            // The root receives the top-level item's original RendererBehavior, not the per-block
            // bulk edit behaviors built in the loop.
            return new BlockRootNavigationItemViewModel(topLevelMenuItem.Label, pathSeparatedLabel,topLevelMenuItem.RendererBehavior,
                                topLevelMenuItem.Name, 
                                blockItems, _navigationMenuItemListBuilder,
                                _navigationItemViewModelFactory, _logger,
                                errorHandler, messenger,
                                isExpanded,
                                saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, topLevelMenuItem.Help);
        }
    }
}

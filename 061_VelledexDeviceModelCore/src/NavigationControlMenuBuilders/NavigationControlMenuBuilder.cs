/*
 * Builds the view models for a device screen's navigation menu from a list of top-level menu
 * items, choosing for each item which node model handler and renderer behavior it is bound to. The
 * constructor stores the services and picks SelectedNodeInformation from the supplied node
 * informations, using rules that depend on the selected page. GetTopLevelMenuInfo then turns each
 * item into a root navigation view model, sending device items to GetDeviceNavigationItem and
 * block items to GetBlockNavigationItem. BuildMenuListOnRefresh rebuilds the items for a new node
 * and runs them through the same path. Subclasses supply the initial build through BuildMenuList.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Compare.Common.Behavior;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceModel.Core.NavigationControlMenuBuilders
{
    /// <summary>
    /// Abstract base for menu builders; subclasses implement BuildMenuList, while the conversion of
    /// menu items into view models is shared here and depends on the node informations held in the
    /// Menu Data properties.
    /// </summary>
    public abstract class NavigationControlMenuBuilder : DeviceScreenBaseViewModel, INavigationControlMenuBuilder
    {
        #region Constructor

        public NavigationControlMenuBuilder(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory, IDeviceModelProvider deviceModelProvider, IMainRootNavigationItemViewModelFactory mainRootNavigationItemViewModelFactory, INavigationRootMenuSorter navigationRootMenuSorter, IDeviceTypeInfoProvider deviceTypeInfoProvider, INodeInformation currentNodeInformation, IEditableNodeModelHandler editableNodeModelHandler, List<INodeInformation> selectedNodeInformations) : base(logger, errorHandler)
        {
            // Only these three arguments are checked; the remaining dependencies are stored as
            // given, and DeviceModelProvider is read straight away below.
            if (messenger == null)
                throw new ArgumentNullException("messenger");
            if (saveCancelServices == null)
                throw new ArgumentNullException("saveCancelServices");
            if (displayAreaViewModelFactory == null)
                throw new ArgumentNullException("displayAreaViewModelFactory");

            Messenger = messenger;
            SaveCancelServices = saveCancelServices;
            DisplayAreaViewModelFactory = displayAreaViewModelFactory;

            this.DeviceTypeInfoProvider = deviceTypeInfoProvider;
            this.DeviceModelProvider = deviceModelProvider;
            this.MainRootNavigationItemViewModelFactory = mainRootNavigationItemViewModelFactory;
            this.NavigationRootMenuSorter = navigationRootMenuSorter;

            this.CurrentNodeInformation = currentNodeInformation;

            this.EditableNodeModelHandler = editableNodeModelHandler;

            // Default behavior, kept until SetBehavior replaces it; it is used only for items that
            // are neither device nor block menus.
            this.RendererBehavior = new DefaultOnlineRendererBehavior();

            // This picks the data set for the menu. On the ProcessVariables page it takes the last
            // OfflineData entry. With no current view it takes PersistedOfflineData, falling back
            // to OfflineData. Otherwise it takes the first entry.
            if (this.DeviceModelProvider.SelectedPage == Page.ProcessVariables)
            {
                // The loop never stops early, so each later Offline entry overwrites the earlier
                // one: for [Offline A, Online B, Offline C] the result is C.
                foreach (INodeInformation nodeInfo in selectedNodeInformations)
                {
                    if (nodeInfo.ViewDataSource == ViewDataSource.Offline)
                    {
                        SelectedNodeInformation = nodeInfo;
                    }
                }
            }
            else if (CurrentNodeInformation?.View == null)
            {
                // Takes the first Offline entry in list order.
                INodeInformation nodeInformation = selectedNodeInformations.FirstOrDefault(x => x.ViewDataSource == ViewDataSource.Offline);
                if (nodeInformation != null)
                {
                    SelectedNodeInformation = nodeInformation;
                }
                else
                {
                    SelectedNodeInformation = selectedNodeInformations.First(x => x.ViewDataSource == ViewDataSource.Offline);
                }
            }
            else
            {
                // Takes the first entry whatever its data source; an empty list makes First throw
                // InvalidOperationException.
                SelectedNodeInformation = selectedNodeInformations.First();
            }

            // Only the ProcessVariables branch can leave this null, when no entry is OfflineData.
            // In that case the first entry is used, which throws if the list is empty.
            if (this.SelectedNodeInformation == null)
            {
                SelectedNodeInformation = selectedNodeInformations.First();
            }

        }
        #endregion

        #region Protected Services

        /// <summary>
        /// Shared services handed to every navigation view model this builder creates.
        /// </summary>
        protected readonly IDeviceMessenger Messenger;
        protected readonly ISaveCancelServices SaveCancelServices;
        protected readonly IDisplayAreaViewModelFactory DisplayAreaViewModelFactory;
        protected readonly IDeviceTypeInfoProvider DeviceTypeInfoProvider;
        protected readonly IDeviceModelProvider DeviceModelProvider;
        protected readonly IMainRootNavigationItemViewModelFactory MainRootNavigationItemViewModelFactory;
        protected readonly INavigationRootMenuSorter NavigationRootMenuSorter;
        #endregion

        #region Menu Data
        /// <summary>
        /// Supplies the node model handler for the ProcessVariables and DeviceDiagnostics menus;
        /// those menus need it to be non-null, because a null value fails when NodeModelHandler is
        /// read after the cast.
        /// </summary>
        public INodeInformation CurrentNodeInformation { get; set; }
        /// <summary>
        /// Passed only to Compare menus, in place of a node information's handler.
        /// </summary>
        public IEditableNodeModelHandler EditableNodeModelHandler { get; set; }


        /// <summary>
        /// Supplies the handler for Configure, bulk-transfer, unlisted and empty menu items; it is
        /// publicly settable, so a new value affects only menus built after the change.
        /// </summary>
        public INodeInformation SelectedNodeInformation { get; set; }
        #endregion

        #region Models and Other Utilities
        /// <summary>
        /// Passed only to the bulk-transfer device menu; the block variant does not take it.
        /// </summary>
        protected IParameterModelListProvider ParameterModelProvider;
        protected IRendererBehavior RendererBehavior;
        #endregion

        #region Methods
        /// <summary>
        /// Implemented by subclasses to produce the initial menu.
        /// </summary>
        public abstract BuildMenuResult BuildMenuList();

        /// <summary>
        /// Affects only items built afterwards through the empty-item path of GetTopLevelMenuInfo;
        /// device and block menus use each item's own RendererBehavior.
        /// </summary>
        public void SetBehavior(IRendererBehavior rendererBehavior) {
            this.RendererBehavior = rendererBehavior;
        }
        #region Post-Refresh

        //Used to build the menu for an updated selected node information after a refresh
        public List<IRootNavigationItemViewModel> BuildMenuListOnRefresh(INodeInformation selectedNodeInformation, List<DeviceMenu> menuList, Page selectedPage)
        {
            // The items are built from the new node's View, so a null selectedNodeInformation
            // fails here before any state changes.
            List<ITopLevelMenuItem> buildTopLevelMenus = this.DeviceModelProvider.GetMenuProvider(Logger).BuildMenu(selectedNodeInformation.View, menuList, DeviceTypeInfoProvider);
            // Must be assigned before GetTopLevelMenuInfo runs, because that method reads
            // SelectedNodeInformation for Configure, bulk and empty items; otherwise those items
            // would bind to the previous node's handler.
            SelectedNodeInformation = selectedNodeInformation;
            return GetTopLevelMenuInfo(buildTopLevelMenus, selectedPage);
        }
        #endregion


        /// <summary>
        /// Maps a block menu to a view model by its Name, choosing the handler:
        /// SelectedNodeInformation for Configure, unlisted names and bulk transfer,
        /// CurrentNodeInformation for ProcessVariables and DeviceDiagnostics, and
        /// EditableNodeModelHandler for Compare.
        /// </summary>
        protected Velledex.DeviceScreens.Common.Interfaces.INavigationItemViewModel GetBlockNavigationItem(Velledex.DeviceScreens.Interfaces.IBlockTopLevelMenuItem topLevelMenu, bool isExpanded)
        {
            INavigationItemViewModel navigationItem;
            switch (topLevelMenu.Name)
            {
                case DeviceMenu.Configure:
                // Any unlisted menu name is built like Configure, against
                // SelectedNodeInformation's handler.
                default:
                    // The hard cast throws InvalidCastException if the node information does not
                    // implement INodeInformationHandler.
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateBlockTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, DeviceModelProvider.GetProtocol(),
                        isExpanded, this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.SelectedNodeInformation).NodeModelHandler, topLevelMenu.RendererBehavior);
                    break;
                case DeviceMenu.Compare:
                    // The compare behavior copies the menu's three Should… flags and pairs them
                    // with a separate behavior built with all three arguments false.
                    IRendererBehavior onlineRenderingBehavior = new RendererBehavior(false, false, false); //Current Behavior we want for comparing thus far
                    ICompareRendererBehavior compareRendererBehavior = new CompareRendererBehavior(topLevelMenu.RendererBehavior.ShouldAllowValueOutOfRangeInputs, topLevelMenu.RendererBehavior.ShouldAllowUserMethodsToRun,
                        topLevelMenu.RendererBehavior.ShouldAllowUipsToRun, onlineRenderingBehavior);
                    // Unlike the other block cases, Compare receives a compare-specific behavior
                    // rather than the menu's own RendererBehavior.
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateCompareBlockTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, DeviceModelProvider.GetProtocol(),
                        isExpanded, this.SaveCancelServices, this.DisplayAreaViewModelFactory, EditableNodeModelHandler, compareRendererBehavior);
                    break;
                case DeviceMenu.ProcessVariables:
                case DeviceMenu.DeviceDiagnostics:
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateBlockTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, DeviceModelProvider.GetProtocol(),
                        isExpanded, this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.CurrentNodeInformation).NodeModelHandler, topLevelMenu.RendererBehavior);
                    break;
                case DeviceMenu.ConfigureForBulkTransfer:
                    // The block bulk-edit factory takes neither a protocol nor a renderer
                    // behavior.
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateBulkEditBlockTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger,
                        isExpanded, this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.SelectedNodeInformation).NodeModelHandler);
                    break;
            }

            return navigationItem;
        }

        /// <summary>
        /// Same handler mapping as GetBlockNavigationItem, but built with the device factories;
        /// among device menus the protocol is passed only to Compare, and ParameterModelProvider
        /// only to bulk transfer.
        /// </summary>
        protected Velledex.DeviceScreens.Common.Interfaces.INavigationItemViewModel GetDeviceNavigationItem(Velledex.DeviceScreens.Interfaces.IDeviceTopLevelMenuItem topLevelMenu, bool isExpanded)
        {
            INavigationItemViewModel navigationItem;
            switch (topLevelMenu.Name)
            {
                case DeviceMenu.Configure:
                // Any unlisted menu name is built like Configure, against
                // SelectedNodeInformation's handler.
                default:
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, isExpanded,
                        this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.SelectedNodeInformation).NodeModelHandler, topLevelMenu.RendererBehavior);
                    break;
                case DeviceMenu.Compare:
                    IRendererBehavior onlineRenderingBehavior = new RendererBehavior(false, false, false); //Current Behavior we want for comparing thus far
                    ICompareRendererBehavior compareRendererBehavior = new CompareRendererBehavior(topLevelMenu.RendererBehavior.ShouldAllowValueOutOfRangeInputs, topLevelMenu.RendererBehavior.ShouldAllowUserMethodsToRun,
                        topLevelMenu.RendererBehavior.ShouldAllowUipsToRun, onlineRenderingBehavior);
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateCompareTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, DeviceModelProvider.GetProtocol(), isExpanded,
                        this.SaveCancelServices, this.DisplayAreaViewModelFactory, EditableNodeModelHandler, compareRendererBehavior);
                    break;
                case DeviceMenu.ProcessVariables:
                case DeviceMenu.DeviceDiagnostics:
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, isExpanded,
                    this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.CurrentNodeInformation).NodeModelHandler, topLevelMenu.RendererBehavior);
                    break;
                case DeviceMenu.ConfigureForBulkTransfer:
                    // Bulk transfer takes ParameterModelProvider and no renderer behavior.
                    navigationItem = this.MainRootNavigationItemViewModelFactory.CreateBulkEditTopLevelMenuViewModel(topLevelMenu, ErrorHandler, Messenger, isExpanded, this.ParameterModelProvider,
                        this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.SelectedNodeInformation).NodeModelHandler);
                    break;
            }

            return navigationItem;
        }
        #endregion

        /// <summary>
        /// Converts items in input order into root navigation view models; it applies no sorting of
        /// its own.
        /// </summary>
        public List<IRootNavigationItemViewModel> GetTopLevelMenuInfo(List<ITopLevelMenuItem> topLevelMenus, Page selectedPage)
        {
            var menu = new List<IRootNavigationItemViewModel>();
            foreach (var topLevelMenu in topLevelMenus)
            {
                INavigationItemViewModel navigationItemViewModel = null;
                // A top-level menu is expanded when the selected page is ProcessVariables or when
                // the Page value equals the menu's DeviceMenu value. Because the two enums are
                // compared as integers, their numbering must stay aligned.
                var isExpanded =
                    selectedPage == Page.ProcessVariables ||
                    (int)selectedPage == (int)topLevelMenu.Name;
                // Device items are matched first, so an item implementing both interfaces is built
                // as a device menu.
                switch (topLevelMenu)
                {
                    case IDeviceTopLevelMenuItem deviceMenu:
                        navigationItemViewModel = this.GetDeviceNavigationItem(deviceMenu, isExpanded);
                        break;
                    case IBlockTopLevelMenuItem blockMenu:
                        navigationItemViewModel = this.GetBlockNavigationItem(blockMenu, isExpanded);
                        break;
                    default:
                        // Items of neither kind become empty entries, bound to
                        // SelectedNodeInformation's handler and this builder's RendererBehavior.
                        navigationItemViewModel = this.MainRootNavigationItemViewModelFactory.CreateEmptyTopLeveItemViewModel(topLevelMenu, ErrorHandler, Messenger, isExpanded,
                       this.SaveCancelServices, this.DisplayAreaViewModelFactory, ((INodeInformationHandler)this.SelectedNodeInformation).NodeModelHandler, RendererBehavior);
                        break;
                };

                // A view model that is not an IRootNavigationItemViewModel is left out of the
                // result without an error, so the output can be shorter than the input.
                IRootNavigationItemViewModel rootMenuItem = navigationItemViewModel as IRootNavigationItemViewModel;
                if (rootMenuItem != null)
                {
                    // Copies the item's browse path onto the view model before it is added.
                    rootMenuItem.FgBrowsePath = topLevelMenu.BrowsePath;
                    menu.Add(rootMenuItem);
                }
            }
            return menu;
        }
    }
}

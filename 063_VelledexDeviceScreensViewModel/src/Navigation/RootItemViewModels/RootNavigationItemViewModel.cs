using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// Base of the root items of a device screen's navigation tree (one per top-level menu or block
    /// list): keeps the display area of the node shown and, per node view (browse path), the
    /// display area and child tree built for it, so a node selected again is not built again.
    /// </summary>
    public abstract class RootNavigationItemViewModel : NavigationItemViewModel, IRootNavigationItemViewModel, ISingleNodeRootNavigationItemTopLevelUpdater
    {
        /// <summary>Makes the display area of each node the root shows.</summary>
        protected readonly IDisplayAreaViewModelFactory DisplayAreaViewModelFactory;

        /// <summary>Builds the configure menu of a node view; null where the root has none.</summary>
        protected readonly INodeViewConfigureRootMenuBuilder NodeViewConfigureRootMenuBuilder;

        /// <summary>Makes the child navigation items.</summary>
        protected readonly INavigationItemViewModelFactory NavigationItemViewModelFactory;

        /// <summary>Display area and child tree per node view, by the view's browse path.</summary>
        protected readonly ConcurrentDictionary<string, INodeViewInformationViewModel> ViewNodeInfoDictionary =
            new ConcurrentDictionary<string, INodeViewInformationViewModel>();

        private IDisplayAreaViewModel displayAreaViewModel;
        private bool isUnimplementedView;

        /// <summary>
        /// Initializes a root item with a layout, a menu source and a configure menu builder.
        /// </summary>
        protected RootNavigationItemViewModel(string label, string navigationItemPath, LayoutFormat layoutFormat, IRendererBehavior rendererBehavior, DeviceMenu menu,
            MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded, ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder, string help)
            : this(label, navigationItemPath, rendererBehavior, menu, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, deviceScreenErrorHandler,
                  messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, help)
        {
            this.LayoutFormat = layoutFormat;
            this.MenuSourceType = menuSourceType;
            this.NodeViewConfigureRootMenuBuilder = nodeViewConfigureRootMenuBuilder;
        }

        /// <summary>
        /// Initializes a root item with a layout and a menu source, without a configure menu builder.
        /// </summary>
        protected RootNavigationItemViewModel(string label, string navigationItemPath, LayoutFormat layoutFormat, IRendererBehavior rendererBehavior, DeviceMenu menu,
            MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded, ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, string help)
            : this(label, navigationItemPath, rendererBehavior, menu, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, deviceScreenErrorHandler,
                  messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, help)
        {
            this.LayoutFormat = layoutFormat;
            this.MenuSourceType = menuSourceType;
        }

        /// <summary>
        /// Initializes a root item for a menu.
        /// </summary>
        protected RootNavigationItemViewModel(string label, string navigationItemPath, IRendererBehavior rendererBehavior, DeviceMenu menu,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded, ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, string help)
            : base(label, navigationItemPath, logger, deviceScreenErrorHandler, messenger, saveCancelServices, nodeModelHandler, navigationMenuItemListBuilder, help)
        {
            if (displayAreaViewModelFactory == null)
            {
                throw new ArgumentNullException("displayAreaViewModelFactory");
            }

            this.RootMenuType = menu;
            this.RootRendererBehavior = rendererBehavior;
            this.NavigationItemViewModelFactory = navigationItemViewModelFactory;
            this.DisplayAreaViewModelFactory = displayAreaViewModelFactory;
            this.IsExpanded = isExpanded;
            this.IsMainMenu = true;
            this.ShouldSelectNavigationAfterInit = true;
        }

        /// <summary>Gets the menu this root stands for.</summary>
        public DeviceMenu RootMenuType { get; protected set; }

        /// <summary>Gets the layout format of the root's content.</summary>
        public LayoutFormat LayoutFormat { get; protected set; }

        /// <summary>Gets where the root's menu comes from.</summary>
        public MenuSourceType MenuSourceType { get; protected set; }

        /// <summary>Gets the behavior the root's renderers are made with.</summary>
        protected IRendererBehavior RootRendererBehavior { get; }

        /// <summary>Gets or sets the node model handler factory of the screen.</summary>
        public INodeModelHandlerFactory NodeModelHandlerFactory { get; set; }

        /// <summary>Gets or sets the browse path of the functional group the root shows.</summary>
        public string FgBrowsePath { get; set; }

        /// <summary>Gets or sets a value indicating whether the root selects its first item after initialization.</summary>
        public bool ShouldSelectNavigationAfterInit { get; set; }

        /// <summary>Gets or sets the display area of the node shown.</summary>
        public IDisplayAreaViewModel DisplayAreaViewModel
        {
            get { return this.displayAreaViewModel; }
            protected set { this.RaiseAndSetIfChanged(ref this.displayAreaViewModel, value); }
        }

        /// <summary>Gets or sets a value indicating whether the root shows the not-implemented view.</summary>
        public bool IsUnimplementedView
        {
            get { return this.isUnimplementedView; }
            set { this.RaiseAndSetIfChanged(ref this.isUnimplementedView, value); }
        }

        /// <summary>Builds (or takes from the cache) the tree of the selected node and selects the previously selected item.</summary>
        public abstract Task RefreshChildrenAsync(ISelectedNodeInformation selectedNodeInformation, string previouslySelectedNavigationItem);

        /// <summary>Loads the root's tree for the selected node (built, or taken from the cache) and selects the selection's navigation path.</summary>
        public Task LoadTreeChildren(ISelectedNodeInformation selectedNodeInformation)
        {
            return this.RefreshChildrenAsync(selectedNodeInformation, selectedNodeInformation?.NavigationItemPath);
        }

        /// <summary>Shows the cached tree of the given node view and selects the previously selected item.</summary>
        public abstract Task RefreshChildrenAsync(IView view, string previouslySelectedNavigationItem);

        /// <summary>Rebuilds the root for the selected node from the given configuration root.</summary>
        public abstract Task ReinitializeRootMenuAsync(ISelectedNodeInformation selectedNodeInformation, IRootNavigationItemViewModel configRootnavigationItemViewModel, string previouslySelectedNavigationItem);

        /// <summary>Rebuilds the root's children.</summary>
        public abstract Task<Status> ReInitializeChildrenAsync();

        /// <summary>Gets a value indicating whether the tree of the given node view is built.</summary>
        public abstract bool IsNodeViewLoaded(IView view);

        /// <summary>Makes the root itself selectable when it has no children to select.</summary>
        protected abstract void ProcessSelectionWithoutChildren();

        /// <summary>Keeps the node information under the view's browse path (the first one kept stays).</summary>
        protected void AddNodeViewInfoToDictionary(IView deviceView, INodeViewInformationViewModel nodeViewInformation)
        {
            if (deviceView == null)
            {
                throw new ArgumentNullException("deviceView");
            }

            this.ViewNodeInfoDictionary.TryAdd(deviceView.BrowsePath, nodeViewInformation);
        }

        /// <summary>Makes the node information of a display area and its tree.</summary>
        protected INodeViewInformationViewModel CreateNodeInformationViewModel(IDisplayAreaViewModel displayArea, IRootNavigationItemViewModel rootNavigationItem, ViewDataSource deviceViewDataSource)
        {
            if (rootNavigationItem == null)
            {
                throw new ArgumentNullException("rootNavigationItem");
            }

            if (displayArea == null)
            {
                throw new ArgumentNullException("displayArea");
            }

            return new NodeViewInformationViewModel(displayArea, rootNavigationItem, deviceViewDataSource);
        }

        /// <inheritdoc />
        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.DeviceItemsContainerViewModel;
        }
    }
}

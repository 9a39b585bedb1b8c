namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Common;
    using Common.Interfaces;
    using CCS.Client.Interfaces;
    using CCS.Common.Logging.Interfaces;
    using Interfaces;
    using Specifiers;
    using DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines BlockRootNavigationItemViewModel class which is a base class for different
    /// <para>view models representing navigation items.</para>
    /// </summary>
    public class BlockRootNavigationItemViewModel : RootNavigationItemViewModel
    {
        private IView _deviceView;

        private readonly IEnumerable<INavigationItemViewModel> _children;

        protected IRendererBehavior RendererBehavior;
        /// <summary>
        /// Locker guarding access to the device view.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockRootNavigationItemViewModel" /> class.</summary>
        /// <param name="label">Properties.Resources.EntitySection</param>
        /// <param name="navigationItemPath">Path for configuration page/form view.</param>
        /// <param name="layoutFormat">Layout type. Can be Vertical or Horizontal.</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        /// <param name="menuSourceType">Menu source type can be ConfigureMenu or ViewMenu.</param>
        /// <param name="menu">Menu for the selected navigation item.</param>
        /// <param name="navigationItemViewModelChildren">List of child navigation view models.</param>
        /// <param name="navigationMenuItemListBuilder">The navigation menu item list builder.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceScreenErrorHandler">The device screen error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="isExpanded">If set to <c>true</c> [is expanded].</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="displayAreaViewModelFactory">The display area view model factory.</param>
        /// <param name="nodeModelHandler">The device node model handler.</param>
        /// <param name="nodeViewConfigureRootMenuListBuilder">The node view configure root menu builder.</param>
        /// <param name="help">The help URL.</param>
        /// <exception cref="System.ArgumentNullException">navigationItemViewModelChildren</exception>
        public BlockRootNavigationItemViewModel(
            string label, 
            string navigationItemPath, 
            LayoutFormat layoutFormat,
            IRendererBehavior rendererBehavior,
            MenuSourceType menuSourceType, 
            DeviceMenu menu, 
            IEnumerable<INavigationItemViewModel> navigationItemViewModelChildren,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder, 
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger, 
            IDeviceScreenErrorHandler deviceScreenErrorHandler, 
            IDeviceMessenger messenger, 
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler, 
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder,
            string help)

            : base(
                  label, 
                  navigationItemPath, 
                  layoutFormat,
                  rendererBehavior,
                  menu, 
                  menuSourceType, 
                  navigationMenuItemListBuilder,
                  navigationItemViewModelFactory, 
                  logger, 
                  deviceScreenErrorHandler, 
                  messenger, 
                  isExpanded,
                  saveCancelServices,
                  displayAreaViewModelFactory,
                  nodeModelHandler,
                  nodeViewConfigureRootMenuListBuilder,
                  help)
        {
            // Children are enumerated later, in InitializeBasicChildren, so a null value has to be
            // rejected here rather than failing during initialization.
            if (navigationItemViewModelChildren == null)
            {
                throw new System.ArgumentNullException("navigationItemViewModelChildren");
            }

            _children = navigationItemViewModelChildren;
            // The device view is written under _locker everywhere in this class, because refresh
            // and reinitialize calls may set it from different threads after awaits resume off the
            // UI context.
            lock (_locker)
            {
                _deviceView = nodeModelHandler.DeviceView;
            }
            this.RendererBehavior = rendererBehavior;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockRootNavigationItemViewModel" /> class.</summary>
        /// <param name="label">Properties.Resources.EntitySection</param>
        /// <param name="navigationItemPath">Path for configuration page/form view.</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        /// <param name="menu">Menu for the selected navigation item.</param>
        /// <param name="navigationItemViewModelChildren">List of child navigation view models.</param>
        /// <param name="navigationMenuItemListBuilder">The navigation menu item list builder.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceScreenErrorHandler">The device screen error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="isExpanded">If set to <c>true</c> [is expanded].</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="displayAreaViewModelFactory">The display area view model factory.</param>
        /// <param name="nodeModelHandler">The device node model handler.</param>
        /// <param name="help">The help URL.</param>
        /// <exception cref="System.ArgumentNullException">navigationItemViewModelChildren</exception>
        public BlockRootNavigationItemViewModel(
            string label,
            string navigationItemPath, 
            IRendererBehavior rendererBehavior,
            DeviceMenu menu,
            IEnumerable<INavigationItemViewModel> navigationItemViewModelChildren,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory,
            ILogger logger,
            IDeviceScreenErrorHandler deviceScreenErrorHandler,
            IDeviceMessenger messenger,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            string help)

            : base(
                  label,
                  navigationItemPath,
                  rendererBehavior,
                  menu,
                  navigationMenuItemListBuilder,
                  navigationItemViewModelFactory,
                  logger,
                  deviceScreenErrorHandler,
                  messenger,
                  isExpanded,
                  saveCancelServices,
                  displayAreaViewModelFactory,
                  nodeModelHandler,
                  help)
        {
            // Same rule as in the other constructor: children must not be null, because they are
            // enumerated when items are initialized.
            if (navigationItemViewModelChildren == null)
            {
                throw new System.ArgumentNullException("navigationItemViewModelChildren");
            }

            _children = navigationItemViewModelChildren;
            lock (_locker)
            {
                _deviceView = nodeModelHandler.DeviceView;
            }
            this.RendererBehavior = rendererBehavior;
        }
        
        /// <summary>
        /// Initializes the items in view model based on the type of the view model.
        /// </summary>
        /// <returns>A task representing initialization operation.</returns>
        private Task InitializeBasicChildren()
        {
            // The children are copied into a thread-safe collection before they are handed to
            // SetChildren.
            RootNavigationItemViewModel uiDevBasedAdvViewModel = null;

            FastThreadSafeCollection<INavigationItemViewModel> childrenCollection = new FastThreadSafeCollection<INavigationItemViewModel>();

            foreach (INavigationItemViewModel child in _children)
            {
                childrenCollection.AddItem(child);

                uiDevBasedAdvViewModel = child as RootNavigationItemViewModel;

                if (uiDevBasedAdvViewModel != null)
                {
                    // Child roots are told not to select navigation after init, so initializing
                    // nested roots does not move the selection away from this root.
                    uiDevBasedAdvViewModel.ShouldSelectNavigationAfterInit = false;
                }
            }

            SetChildren(childrenCollection);

            // All work here is synchronous; the completed task only fits the async
            // InitializeItemsAsync call.
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Initializes the child items in view model asynchronously.
        /// </summary>
        /// <returns>Awaitable Task with status result.</returns>
        public override async Task<CCS.Common.Status.Status> InitializeItemsAsync()
        {
            await this.InitializeBasicChildren();

            return CCS.Common.Status.Status.CreateSuccessStatus();
        }

        /// <summary>
        /// Refreshes the children asynchronously which needs to be render.
        /// </summary>
        /// <param name="selectedNodeInformation">The selected node information.</param>
        /// <param name="previouslySelectedNavigationItem">The previously selected navigation item.</param>
        /// <returns>Task containing refresh children operation.</returns>
        public override async Task RefreshChildrenAsync(ISelectedNodeInformation selectedNodeInformation, string previouslySelectedNavigationItem)
        {
            IRootNavigationItemViewModel deviceParametersRootTree = null;

            if (selectedNodeInformation == null)
            {
                throw new System.ArgumentNullException("selectedNodeInformation");
            }

            INodeInformation selectedNode = selectedNodeInformation.SelectedNode;
            // SelectedNode and its View are used without null checks; a null here throws
            // NullReferenceException.
            IView nodeView = selectedNode.View;

            lock (_locker)
            {
                this._deviceView = nodeView;
            }

            INodeViewInformationViewModel newChild;

            // Views are cached by BrowsePath. A hit reuses the stored display area and child tree
            // instead of rebuilding them, so a node selected again keeps its earlier state and
            // skips the builder and InitializeItemsAsync calls.
            if (ViewNodeInfoDictionary.ContainsKey(nodeView.BrowsePath))
            {
                newChild = ViewNodeInfoDictionary[nodeView.BrowsePath];
                DisplayAreaViewModel = newChild.DisplayAreaViewModel;
                SetChildren(newChild.RootNavigationItem.Children);
                // When the previously selected menu item cannot be restored in the cached tree,
                // the root itself becomes selectable and is marked as an unimplemented view, so
                // the display area is not left without a selection.
                if (!await SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false))
                {
                    ProcessSelectionWithoutChildren();
                }

                // The cached path returns without SendRefreshRendererAsync; only a freshly built
                // tree sends a renderer refresh.
                return;
            }

            IDisplayAreaViewModel displayAreaViewModel = DisplayAreaViewModelFactory.GetNodeDisplayArea(RootMenuType, selectedNodeInformation.DeviceNodeModelHandler.RendererBootstrapper, selectedNodeInformation.DeviceNodeModelHandler, RendererBehavior);
            DisplayAreaViewModel = displayAreaViewModel;

            IBuildConfigureMenuSpecifier buildConfigureMenuListSpecifier = new BuildConfigureMenuListSpecifier(nodeView, MenuSourceType, Messenger, selectedNodeInformation.DeviceNodeModelHandler);

            // A root made with its blocks (no node-view builder) is its own tree: its children are those blocks.
            deviceParametersRootTree = NodeViewConfigureRootMenuBuilder?.GetConfigureMenuList(buildConfigureMenuListSpecifier) ?? this;

            // The root tree is initialized first so its Children exist; each child is then
            // initialized one at a time, in order, before the tree is cached or shown.
            await deviceParametersRootTree.InitializeItemsAsync();

            if (deviceParametersRootTree.Children != null)
            {
                foreach (var child in deviceParametersRootTree.Children)
                {
                    await child.InitializeItemsAsync();
                }
            }

            // The entry is keyed by the view looked up for this refresh, so another refresh
            // changing _deviceView meanwhile does not change where the tree is stored.
            lock (_locker)
            {
                AddNodeViewInfoToDictionary(nodeView, CreateNodeInformationViewModel(DisplayAreaViewModel, deviceParametersRootTree, selectedNode.ViewDataSource));
            }

            // Children are set only after the tree is fully initialized and cached, so the UI
            // never binds to a partly built list.
            SetChildren(deviceParametersRootTree.Children);
            await SendRefreshRendererAsync();
        }

        /// <summary>
        /// Determines whether the given device view is loaded or not.
        /// </summary>
        /// <param name="view">The device view.</param>
        /// <returns>True or false based on loading of the view.</returns>
        public override bool IsNodeViewLoaded(IView view)
        {
            // View must not be null; its BrowsePath is the cache key used by both
            // RefreshChildrenAsync overloads.
            return this.ViewNodeInfoDictionary.ContainsKey(view.BrowsePath);
        }
        
        /// <summary>
        /// Refreshes the children asynchronously.
        /// </summary>
        /// <param name="nodeView">The node view.</param>
        /// <param name="previouslySelectedNavigationItem">The previously selected navigation item.</param>
        /// <returns>Awaited task for execution to be completed.</returns>
        public override async Task RefreshChildrenAsync(IView nodeView, string previouslySelectedNavigationItem)
        {
            INodeViewInformationViewModel newChild;
            if (nodeView == null)
            {
                throw new ArgumentNullException("nodeView");
            }

            newChild = ViewNodeInfoDictionary[nodeView.BrowsePath];

            lock (_locker)
            {
                this._deviceView = nodeView;
            }

            if (newChild != null)
            {
                this.DisplayAreaViewModel = newChild.DisplayAreaViewModel;
                this.SetChildren(newChild.RootNavigationItem.Children);
                await this.SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reinitializes the root menu of the selected node.
        /// </summary>
        /// <param name="selectedNodeInformation">The selected node information.</param>
        /// <param name="configRootnavigationItemViewModel">The configuration root navigation item view model.</param>
        /// <param name="previouslySelectedNavigationItem">The previously selected navigation item.</param>
        /// <returns>A task to be completed for this action.</returns>
        public override async Task ReinitializeRootMenuAsync(ISelectedNodeInformation selectedNodeInformation, IRootNavigationItemViewModel configRootnavigationItemViewModel, string previouslySelectedNavigationItem)
        {
            if (selectedNodeInformation == null)
            {
                throw new ArgumentNullException("selectedNodeInformation");
            }

            IView nodeView = selectedNodeInformation.SelectedNode.View;

            lock (_locker)
            {
                _deviceView = nodeView;
            }

            // FgBrowsePath is copied from the supplied configuration root before its items are
            // initialized.
            FgBrowsePath = configRootnavigationItemViewModel.FgBrowsePath;

            IDisplayAreaViewModel displayAreaViewModel = DisplayAreaViewModelFactory.GetNodeDisplayArea(RootMenuType, selectedNodeInformation.DeviceNodeModelHandler.RendererBootstrapper, selectedNodeInformation.DeviceNodeModelHandler, RendererBehavior);
            DisplayAreaViewModel = displayAreaViewModel;

            // The supplied configuration root is initialized and cached under the current view.
            // The RefreshChildrenAsync call at the end then takes the cache-hit path and reuses
            // this entry instead of building a new tree.
            await configRootnavigationItemViewModel.InitializeItemsAsync();

            if (configRootnavigationItemViewModel.Children != null)
            {
                foreach (var child in configRootnavigationItemViewModel.Children)
                {
                    await child.InitializeItemsAsync();
                }
            }

            lock (_locker)
            {
                AddNodeViewInfoToDictionary(nodeView, CreateNodeInformationViewModel(DisplayAreaViewModel, configRootnavigationItemViewModel, selectedNodeInformation.SelectedNode.ViewDataSource));
            }

            // This must run after AddNodeViewInfoToDictionary; called earlier, it would miss the
            // cache and build a second tree through the builder.
            await this.RefreshChildrenAsync(selectedNodeInformation, previouslySelectedNavigationItem);
        }

        /// <summary>
        /// Re-initializes the children asynchronously.
        /// </summary>
        /// <returns>Returns status after initialization.</returns>
        public override Task<CCS.Common.Status.Status> ReInitializeChildrenAsync()
        {
            // Clearing the display area before rebuilding the children keeps the old area from
            // being shown beside the new children.
            this.DisplayAreaViewModel = null;
            return this.InitializeItemsAsync();
        }

        /// <summary>
        /// Processes the selection without children.
        /// </summary>
        protected override void ProcessSelectionWithoutChildren()
        {
            // A root without usable children becomes selectable itself so that the display area
            // still shows something for this node.
            this.CanBeSelected = true;
            this.IsUnimplementedView = true;
        }
    }
}

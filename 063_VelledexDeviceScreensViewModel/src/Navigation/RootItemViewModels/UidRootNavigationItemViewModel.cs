/*
 * Models the root of one top-level functional group. At construction it reads the group's UID and
 * the first successfully read item of that UID, and that item decides whether the root itself can
 * be selected. Children are built from the UID by the navigation menu list builder, and each child
 * is then initialized in turn. For each node view, the display area and children are cached in
 * ViewNodeInfoDictionary under the view's browse path, so returning to a node reuses them instead
 * of rebuilding. dataLockObject guards uid and uidBase; editLockObject guards uidView.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// Root item of a top-level functional group (a UID menu of the device): its children are the
    /// UID's items, its display area renders the node's UID.
    /// </summary>
    public class UidRootNavigationItemViewModel : RootNavigationItemViewModel, IUidRendererLayout
    {
        private readonly object dataLockObject = new object();
        private readonly object editLockObject = new object();
        private readonly bool isHighLatency;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// A fresh Guid per instance, so two roots built for the same group still get distinct ids.
        /// </summary>
        private readonly Guid navigationMenuGuid;
        private IUid uid;
        private IUidBase uidBase;
        private IView uidView;

        /// <summary>
        /// Initializes the root of a top-level functional group with a configure menu builder.
        /// </summary>
        public UidRootNavigationItemViewModel(string label, string navigationItemPath, ITopLevelFunctionalGroup topLevelFunctionalGroup, LayoutFormat layoutFormat,
            IRendererBehavior rendererBehavior, MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger,
            bool isExpanded, bool isHighLatency, DeviceMenu menu, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder, string help, IEventAggregator eventAggregator)
            : base(label, navigationItemPath, layoutFormat, rendererBehavior, menu, menuSourceType, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger,
                  deviceScreenErrorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, nodeViewConfigureRootMenuBuilder, help)
        {
            this.isHighLatency = isHighLatency;
            this.eventAggregator = eventAggregator;
            this.navigationMenuGuid = Guid.NewGuid();
            this.Initialize(topLevelFunctionalGroup, nodeModelHandler);
        }

        /// <summary>
        /// Initializes the root of a top-level functional group.
        /// </summary>
        public UidRootNavigationItemViewModel(string label, string navigationItemPath, ITopLevelFunctionalGroup topLevelFunctionalGroup, LayoutFormat layoutFormat,
            IRendererBehavior rendererBehavior, MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger,
            bool isExpanded, DeviceMenu menu, ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler, string help, IEventAggregator eventAggregator)
            : base(label, navigationItemPath, layoutFormat, rendererBehavior, menu, menuSourceType, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger,
                  deviceScreenErrorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, help)
        {
            // This overload leaves isHighLatency at false and passes no configure root menu
            // builder to the base.
            this.eventAggregator = eventAggregator;
            this.navigationMenuGuid = Guid.NewGuid();
            this.Initialize(topLevelFunctionalGroup, nodeModelHandler);
        }

        /// <summary>Gets the id the display area keeps this root's renderer under.</summary>
        public Guid NavigationMenuGuid
        {
            get { return this.navigationMenuGuid; }
        }

        /// <summary>Gets the UID of the root's top-level functional group (null when it could not be read).</summary>
        protected IUid Uid
        {
            get
            {
                // Taken so the read waits for Initialize, which sets uid and uidBase together
                // under this lock.
                lock (this.dataLockObject)
                {
                    return this.uid;
                }
            }
        }

        /// <summary>Gets the UID node the root renders (null when it could not be read).</summary>
        public IUidBase GetUidNode()
        {
            lock (this.dataLockObject)
            {
                return this.uidBase;
            }
        }

        /// <summary>Gets the layout format of the root's content.</summary>
        public LayoutFormat GetMenuLayoutFormat()
        {
            return this.LayoutFormat;
        }

        /// <inheritdoc />
        public override Task<Status> InitializeItemsAsync()
        {
            return this.GetNavigationMenuListAsync();
        }

        /// <inheritdoc />
        public override Task<Status> ReInitializeChildrenAsync()
        {
            return this.GetNavigationMenuListAsync();
        }

        /// <inheritdoc />
        public override bool IsNodeViewLoaded(IView view)
        {
            // A view counts as loaded once RefreshChildrenAsync has cached an entry under its
            // browse path; a null view throws NullReferenceException on BrowsePath.
            return this.ViewNodeInfoDictionary.ContainsKey(view.BrowsePath);
        }

        /// <inheritdoc />
        public override async Task RefreshChildrenAsync(ISelectedNodeInformation selectedNodeInformation, string previouslySelectedNavigationItem)
        {
            if (selectedNodeInformation == null)
            {
                throw new ArgumentNullException("selectedNodeInformation");
            }

            INodeInformation selectedNode = selectedNodeInformation.SelectedNode;
            IView nodeView = selectedNode.View;

            lock (this.editLockObject)
            {
                // uidView is recorded before the cache lookup, so on both the cached path and the
                // rebuild path it names the newly selected view.
                this.uidView = nodeView;
            }

            // Cache hit: the stored display area and children of this view are reused instead of
            // being built again; a stored null entry is treated as a miss.
            if (this.ViewNodeInfoDictionary.TryGetValue(nodeView.BrowsePath, out INodeViewInformationViewModel cached) && cached != null)
            {
                this.DisplayAreaViewModel = cached.DisplayAreaViewModel;
                this.SetChildren(cached.RootNavigationItem.Children);
                // If the previously selected item cannot be selected among the reused children,
                // the root itself becomes selectable as an unimplemented view.
                if (!await this.SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false))
                {
                    this.ProcessSelectionWithoutChildren();
                }

                return;
            }

            // Cache miss: a new display area is created from the selected node's own handler and
            // renderer bootstrapper before the children are rebuilt, so the cache entry pairs this
            // display area with the fresh children.
            this.DisplayAreaViewModel = this.DisplayAreaViewModelFactory.GetNodeDisplayArea(this.RootMenuType, selectedNodeInformation.DeviceNodeModelHandler.RendererBootstrapper,
                selectedNodeInformation.DeviceNodeModelHandler, this.RootRendererBehavior);

            // Children are rebuilt from the UID read at construction; the node view only chooses
            // the display area and the cache key.
            await this.ReInitializeChildrenAsync().ConfigureAwait(false);

            lock (this.editLockObject)
            {
                // uidView is read again under the lock, so the entry is keyed by the view recorded
                // most recently. This root is stored as the entry's root item, and its Children
                // are what a later cache hit reuses.
                this.AddNodeViewInfoToDictionary(this.uidView, this.CreateNodeInformationViewModel(this.DisplayAreaViewModel, this, selectedNode.ViewDataSource));
            }

            await this.SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false);
            // Only this path asks the renderer to refresh; the cache-hit path and the IView
            // overload do not.
            await this.SendRefreshRendererAsync().ConfigureAwait(false);
        }

        /// <inheritdoc />
        public override async Task RefreshChildrenAsync(IView view, string previouslySelectedNavigationItem)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            lock (this.editLockObject)
            {
                this.uidView = view;
            }

            // Unlike the other overload, a miss does nothing: no display area or children are
            // built for an uncached view.
            if (this.ViewNodeInfoDictionary.TryGetValue(view.BrowsePath, out INodeViewInformationViewModel cached) && cached != null)
            {
                this.DisplayAreaViewModel = cached.DisplayAreaViewModel;
                this.SetChildren(cached.RootNavigationItem.Children);
                await this.SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public override async Task ReinitializeRootMenuAsync(ISelectedNodeInformation selectedNodeInformation, IRootNavigationItemViewModel configRootnavigationItemViewModel, string previouslySelectedNavigationItem)
        {
            if (selectedNodeInformation == null)
            {
                throw new ArgumentNullException("selectedNodeInformation");
            }

            // Removing the cache entry first forces RefreshChildrenAsync down its rebuild path;
            // configRootnavigationItemViewModel is not used here.
            this.ViewNodeInfoDictionary.TryRemove(selectedNodeInformation.SelectedNode.View.BrowsePath, out _);
            await this.RefreshChildrenAsync(selectedNodeInformation, previouslySelectedNavigationItem).ConfigureAwait(false);
        }

        /// <inheritdoc />
        protected override void ProcessSelectionWithoutChildren()
        {
            // A root with nothing to show below it is made selectable itself and flagged as an
            // unimplemented view.
            this.CanBeSelected = true;
            this.IsUnimplementedView = true;
        }

        /// <inheritdoc />
        protected override async Task SendRefreshRendererAsync()
        {
            // Nothing is sent unless this root is selected, selectable and has a messenger; the
            // selection-changed event is published only after the base refresh completes.
            if (this.IsSelected && this.CanBeSelected && this.Messenger != null)
            {
                await base.SendRefreshRendererAsync().ConfigureAwait(false);
                this.eventAggregator?.GetEvent<NavigationSelectionChangedEvent>().Publish(this.RootMenuType);
            }
        }

        /// <inheritdoc />
        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.Layout;
        }

        private void Initialize(ITopLevelFunctionalGroup topLevelFunctionalGroup, INodeModelHandler nodeModelHandler)
        {
            if (topLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("topLevelFunctionalGroup");
            }

            // Starting state: CanBeSelected stays false unless the first readable UID item below
            // turns out to be renderable.
            this.IsDataGood = true;
            this.IsUnimplementedView = false;
            this.CanBeSelected = false;

            lock (this.editLockObject)
            {
                this.uidView = nodeModelHandler.DeviceView;
            }

            // Any exception while reading the UID is logged and swallowed, leaving uid or uidBase
            // null; GetNavigationMenuListAsync then treats a null uid as a root without children.
            try
            {
                lock (this.dataLockObject)
                {
                    SingleResult<IUid> uidResult = topLevelFunctionalGroup.GetUid();
                    if (uidResult.Status.IsSuccessful && uidResult.Data != null)
                    {
                        this.uid = uidResult.Data;
                        ResultList<IUidBase> items = this.uid.GetItems();
                        if (items.Status.IsSuccessful)
                        {
                            // Takes the first item whose own read succeeded: items [failed, A, B]
                            // give A, and no successful item gives null.
                            this.uidBase = items.ItemsList.Where(x => x.Status.IsSuccessful).Select(x => x.Data).FirstOrDefault();
                            // Result blocks construction until IsNodeRenderable finishes, and this
                            // happens while dataLockObject is held.
                            this.CanBeSelected = this.IsNodeRenderable(this.uidBase).Result;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogEntry logEntry = new LogEntry("An exception occurred while process GetUid for the Uid!", new List<string> { "DeviceScreen" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }
        }

        /// <summary>
        /// Builds the root's children from the items of its UID; a root without a UID becomes
        /// selectable itself.
        /// </summary>
        protected virtual async Task<Status> GetNavigationMenuListAsync()
        {
            IUid rootUid;
            lock (this.dataLockObject)
            {
                // uid is copied under the lock and the copy is used outside it, because C# does
                // not allow await inside a lock block.
                rootUid = this.uid;
            }

            if (rootUid == null)
            {
                this.ProcessSelectionWithoutChildren();
                // Returns Ok on every path; failures below are only logged, never reported in the
                // status.
                return new Status(null, StatusType.Ok, true);
            }

            try
            {
                var specifier = new GetNavigationItemListFromUidSpecifier(rootUid, this.MenuSourceType, this.LayoutFormat, this.ErrorHandler, this.Messenger,
                    this.Label, this.NavigationItemPath, this.RootMenuType, this.SaveCancelServices, this.NodeModelHandler);
                // A null list from the builder is treated as an empty one in the loop below.
                List<INavigationItemViewModel> children = await this.NavigationMenuItemListBuilder.GetNavigationItemListFromUidAsync(specifier).ConfigureAwait(false);

                var items = new FastThreadSafeCollection<INavigationItemViewModel>();
                foreach (INavigationItemViewModel child in children ?? new List<INavigationItemViewModel>())
                {
                    items.AddItem(child);
                }

                // Children are set before any is initialized, so they are visible while their own
                // items load; the children are initialized one at a time, in list order.
                this.SetChildren(items);
                foreach (INavigationItemViewModel child in items.ToList())
                {
                    await child.InitializeItemsAsync().ConfigureAwait(false);
                }

                // An empty child list makes the root selectable as an unimplemented view, unless
                // Initialize already found its UID item renderable.
                if (items.Count == 0 && !this.CanBeSelected)
                {
                    this.ProcessSelectionWithoutChildren();
                }
            }
            catch (Exception exception)
            {
                var logEntry = new DeviceScreensLogEntry.NavigationControlLogEntry("An exception occurred while processing GetNavigationMenuList(...) for " + this.NavigationItemPath + "!",
                    new List<string> { "DeviceScreen" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }

            return new Status(null, StatusType.Ok, true);
        }
    }
}

/*
 * A root navigation item for the compare menu keeps a set of child navigation items, a display
 * area built by the factory and the device view currently being compared. Either constructor fixes
 * the children and builds an initial compare display area. InitializeItemsAsync then initializes
 * the children, copies them into Children and settles the selection. RefreshChildrenAsync later
 * swaps in a new pair of selected nodes, rebuilds the display area, re-reads the children from the
 * given root and re-selects. Selection changes reach the renderer through
 * SendRefreshRendererAsync, which posts a ChildSelected message only while this item is selected
 * and selectable.
 */
namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;
    using Velledex.Utilities.Common.Interfaces;

    public class CompareBlockRootNavigationItemViewModel : CompareRootNavigationItemViewModel,
        ICompareRendererLayout
    {
        /// <summary>
        /// Guards writes to deviceView and the AddNodeViewInfoToDictionary call, which can run from
        /// the constructors and from RefreshChildrenAsync.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Copied from the specifier's MenuSourceType in the first constructor; the second
        /// constructor leaves it at its default.
        /// </summary>
        private readonly MenuSourceType navigationMenuSource;
        private readonly ICompareBlockBasedRootMenuSpecifier rootNavigationMenuSpecifier;
        /// <summary>
        /// Starts as the node model handler's DeviceView and is replaced by the first selected
        /// node's View in RefreshChildrenAsync.
        /// </summary>
        private IView deviceView;
        /// <summary>
        /// Passed to every display area this item builds; the second constructor fixes it to
        /// Protocol.Hart.
        /// </summary>
        private readonly Protocol protocol;
        private ICompareRendererBehavior rendererBehavior;
        /// <summary>
        /// FillChildrenList and the initialization methods read this source, so after
        /// RefreshChildrenAsync replaces it they work on the root's Children instead.
        /// </summary>
        private IEnumerable<INavigationItemViewModel> navigationItemViewModelChildren;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Becomes true only through ProcessSelectionWithoutChildren, when the item is expanded and
        /// no child menu can be selected.
        /// </summary>
        private bool isUnimplementedView;
        /// <summary>
        /// Generated once per instance and exposed as NavigationMenuGuid, so two instances with the
        /// same label still differ.
        /// </summary>
        private readonly Guid uniqueId;


        /// <summary>
        /// Takes its children and menu source from the specifier; the specifier must not be null,
        /// but its NavigationItemViewModels is stored without a null check.
        /// </summary>
        public CompareBlockRootNavigationItemViewModel(string label,
            string navigationItemPath,
            ILogger logger,
            IDeviceScreenErrorHandler deviceScreenErrorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareBlockBasedRootMenuSpecifier rootNavigationMenuSpecifier,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            ICompareRendererBehavior compareRendererBehavior,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            string help,
            IEventAggregator eventAggregator)
            : base(label,
                navigationItemPath,
                logger,
                deviceScreenErrorHandler,
                messenger,
                saveCancelServices,
                nodeModelHandler,
                displayAreaViewModelFactory,
                nodeViewConfigureRootMenuBuilder,
                compareRendererBehavior,
                navigationMenuItemListBuilder,
                help)
        {
            // Checked before any state is set, so a null specifier leaves no partly built item.
            if (rootNavigationMenuSpecifier == null)
            {
                throw new ArgumentNullException(nameof(rootNavigationMenuSpecifier));
            }

            this.Label = label;
            this.Help = help;
            // Starts as a non-selectable main menu; CanBeSelected false keeps
            // SendRefreshRendererAsync silent until something makes the item selectable.
            this.IsDataGood = true;
            this.IsMainMenu = true;
            IsUnimplementedView = false;
            this.CanBeSelected = false;
            uniqueId = Guid.NewGuid();

            this.rootNavigationMenuSpecifier = rootNavigationMenuSpecifier;
            this.navigationMenuSource = this.rootNavigationMenuSpecifier.MenuSourceType;
            this.protocol = deviceProtocol;
            this.rendererBehavior = compareRendererBehavior;
            navigationItemViewModelChildren = this.rootNavigationMenuSpecifier.NavigationItemViewModels;
            // The first display area always uses DeviceMenu.Compare; RefreshChildrenAsync later
            // uses RootMenuType instead.
            CurrentDisplayArea = this.DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(DeviceMenu.Compare,
                true,
                this.protocol,
                nodeModelHandler,
                compareRendererBehavior,
                eventAggregator);

            // Written under the same lock that RefreshChildrenAsync uses when it replaces the
            // view.
            lock (locker)
            {
                this.deviceView = nodeModelHandler.DeviceView;
            }

            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Takes the children directly and does not use a specifier, so navigationMenuSource and
        /// rootNavigationMenuSpecifier keep their defaults.
        /// </summary>
        public CompareBlockRootNavigationItemViewModel(string label,
            string navigationItemPath,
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
            ICompareRendererBehavior compareRendererBehavior,
            string help,
            IEventAggregator eventAggregator)
            : base(label,
                navigationItemPath,
                logger,
                deviceScreenErrorHandler,
                messenger,
                saveCancelServices,
                nodeModelHandler,
                displayAreaViewModelFactory,
                compareRendererBehavior,
                navigationMenuItemListBuilder,
                help)
        {
            this.Label = label;
            this.Help = help;
            this.IsExpanded = isExpanded;
            this.IsDataGood = true;
            this.IsMainMenu = true;
            this.IsUnimplementedView = false;
            this.CanBeSelected = false;
            protocol = Protocol.Hart;
            rendererBehavior = compareRendererBehavior;

            CurrentDisplayArea = this.DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(DeviceMenu.Compare,
                true,
                protocol,
                nodeModelHandler,
                compareRendererBehavior,
                eventAggregator);

            lock (locker)
            {
                this.deviceView = nodeModelHandler.DeviceView;
            }

            // Unlike the first constructor, a null child list throws here, after the display area
            // has already been built.
            this.navigationItemViewModelChildren = navigationItemViewModelChildren ??
                                                   throw new ArgumentNullException(nameof(
                                                       navigationItemViewModelChildren));

            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Public to read, but only this class or a subclass can change it.
        /// </summary>
        public bool IsUnimplementedView
        {
            get { return isUnimplementedView; }

            protected set { isUnimplementedView = value; }
        }

        public Guid NavigationMenuGuid => uniqueId;

        /// <summary>
        /// Returns a Status whose last argument is true only when every child reported
        /// IsSuccessful; any exception is logged and returned inside the Status instead of being
        /// thrown.
        /// </summary>
        public override async Task<Velledex.CCS.Common.Status.Status> InitializeItemsAsync()
        {
            var itemsAreInitialized = true;
            try
            {
                // ToList starts every child's initialization at once, so the children run
                // concurrently rather than one after another.
                var tasks = navigationItemViewModelChildren.Select(item =>
                    item.InitializeItemsAsync()).ToList();

                await Task.WhenAll(tasks).ConfigureAwait(false);

                // Reading Result is non-blocking here because WhenAll has already finished; if any
                // task faulted, WhenAll threw first and the catch handles it.
                itemsAreInitialized = tasks.All(t => t.Result.IsSuccessful);

                if (SelectFirstSelectableMenu())
                {
                    // This reads Children as they stand before FillChildrenList rebuilds them, so
                    // it marks the first previously held child.
                    var item = Children.ToList().FirstOrDefault();
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                }

                FillChildrenList();
                UpdateSelectedChild();

                // The refresh is sent only for an expanded item, and SendRefreshRendererAsync
                // applies its own selected-and-selectable check on top.
                if (IsExpanded)
                {
                    await SendRefreshRendererAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LogEntry log = new LogEntry("An exception occurred while InitializeItemsAsync()!",
                    new List<string> { "DeviceScreen" },
                    System.Diagnostics.TraceEventType.Error);

                log.ExtendedProperties.Add("Exception", ex);
                Logger.Log(log);
                // The exception travels inside the returned Status with false as the last
                // argument, so callers must inspect the result rather than expect a throw.
                return new Velledex.CCS.Common.Status.Status(ex, StatusType.Success, false);
            }

            // Reached on success; itemsAreInitialized is false if any child reported failure.
            return new Velledex.CCS.Common.Status.Status(null, StatusType.Success, itemsAreInitialized);
        }

        /// <summary>
        /// Rebuilds Children from navigationItemViewModelChildren. The items are added in source
        /// order.
        /// A failure is logged and leaves the previous children in place.
        /// </summary>
        private void FillChildrenList()
        {
            try
            {
                var childrenList = new FastThreadSafeCollection<INavigationItemViewModel>();
                foreach (var item in navigationItemViewModelChildren)
                {
                    childrenList.AddItem(item);
                }

                SetChildren(childrenList);
            }
            catch (Exception ex)
            {
                LogEntry log = new LogEntry("An exception occurred while processing FillChildrenList()",
                    new List<string> { "DeviceScreen" },
                    System.Diagnostics.TraceEventType.Error);

                log.ExtendedProperties.Add("Exception", ex);
                Logger.Log(log);
            }
        }

        /// <summary>
        /// Rebuilds Children from the current source without initializing the children again.
        /// </summary>
        public override async Task<Velledex.CCS.Common.Status.Status> ReInitializeChildrenAsync()
        {
            try
            {
                FillChildrenList();
                await UpdateSelectedChild();

                return new Velledex.CCS.Common.Status.Status(null, StatusType.Success, true);
            }
            catch (Exception ex)
            {
                // Failures come back as a Status with false rather than being rethrown or logged.
                return new Velledex.CCS.Common.Status.Status(ex, StatusType.Success, false);
            }
        }

        /// <summary>
        /// Called with the pair of nodes to compare; it rebuilds the display area, records the view
        /// for the root, replaces the children and restores the selection from
        /// selectedNavigationItemPath.
        /// </summary>
        public override async Task RefreshChildrenAsync(List<ISelectedNodeInformation> selectedNodeInformations,
            IRootNavigationItemViewModel rootNavigationItemViewModel, string selectedNavigationItemPath)
        {
            // An empty list is treated like null and raises ArgumentNullException.
            if (selectedNodeInformations == null || selectedNodeInformations.Count < 1)
            {
                throw new ArgumentNullException(nameof(selectedNodeInformations));
            }

            // Both the first and second entries must carry a selected node; if either is null the
            // method returns before any state changes.
            var nodeInformation = selectedNodeInformations[0].SelectedNode;
            if (nodeInformation == null)
            {
                return;
            }

            var view = nodeInformation.View;
            if (selectedNodeInformations[1].SelectedNode == null)
            {
                return;
            }

            lock (locker)
            {
                deviceView = view;
            }

            // A direct cast, so a handler that is not an ICompareNodeModelHandler raises
            // InvalidCastException here.
            ICompareNodeModelHandler compareNodeModelHandler = (ICompareNodeModelHandler)NodeModelHandler;
            await compareNodeModelHandler.UpdateNodesToCompareInformationAsync(selectedNodeInformations);

            // Rebuilt only after the handler has taken in the new nodes, and stored in
            // CurrentDisplayArea before it is passed to AddNodeViewInfoToDictionary below.
            CurrentDisplayArea = this.DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(RootMenuType,
                true,
                protocol,
                (INodeModelHandler)compareNodeModelHandler,
                rendererBehavior,
                eventAggregator);
            // From here on this item's child source is the root's children.
            navigationItemViewModelChildren = rootNavigationItemViewModel.Children;

            // When the root is this item, this refills Children from the source set just above.
            await rootNavigationItemViewModel.ReInitializeChildrenAsync();

            if (rootNavigationItemViewModel.Children != null)
            {
                // Children are initialized one at a time here, unlike the concurrent start in
                // InitializeItemsAsync.
                foreach (var child in rootNavigationItemViewModel.Children)
                {
                    await child.InitializeItemsAsync();
                }
            }

            var compareNodeModels = nodeInformation.ViewDataSource;
            // The locked deviceView is the first selected node's View set above, paired with that
            // node's ViewDataSource.
            lock (locker)
            {
                AddNodeViewInfoToDictionary(deviceView, rootNavigationItemViewModel, CurrentDisplayArea, compareNodeModels);
            }

            // SetSelectedMenuAsync runs after SetChildren, so the path is resolved against the new
            // children.
            SetChildren(rootNavigationItemViewModel.Children);
            await SetSelectedMenuAsync(selectedNavigationItemPath).ConfigureAwait(false);

            // The first child is marked selected after the path-based selection, but only if it is
            // selectable.
            var firstChild = Children.ToList().FirstOrDefault();
            if (firstChild != null && firstChild.CanBeSelected)
            {
                firstChild.IsSelected = true;
            }

            await SendRefreshRendererAsync();
        }

        /// <summary>
        /// Always returns null; this item has no UID node of its own.
        /// </summary>
        public IUidBase GetUidNode() =>
            null;

        /// <summary>
        /// Does its work synchronously and returns a completed task, so awaiting it or ignoring the
        /// result behaves the same.
        /// </summary>
        private Task UpdateSelectedChild()
        {
            try
            {
                if (IsExpanded)
                {
                    // Only when no child menu can be selected does the item fall back to being
                    // selectable itself.
                    if (!SelectFirstSelectableMenu())
                    {
                        ProcessSelectionWithoutChildren();
                    }
                }
            }
            catch (Exception ex)
            {
                LogEntry log = new LogEntry("An exception occurred while UpdateSelectedChild()!",
                    new List<string> { "DeviceScreen" },
                    System.Diagnostics.TraceEventType.Error);

                log.ExtendedProperties.Add("Exception", ex);
                Logger.Log(log);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Initializes the children one after another and discards each Status; the first exception
        /// stops the loop, leaving later children uninitialized, and is only logged.
        /// </summary>
        protected async Task InitializeRemainingChildrenAsync()
        {
            try
            {
                foreach (var item in navigationItemViewModelChildren)
                {
                    var initTask = await item.InitializeItemsAsync()
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LogEntry log = new LogEntry("An exception occurred while InitializeRemainingChildrenAsync()!",
                    new List<string> { "DeviceScreen" },
                    System.Diagnostics.TraceEventType.Error);

                log.ExtendedProperties.Add("Exception", ex);
                Logger.Log(log);
            }
        }

        /// <summary>
        /// Makes the root itself the selectable target and flags it as unimplemented, which lets
        /// SendRefreshRendererAsync send for it.
        /// </summary>
        protected void ProcessSelectionWithoutChildren()
        {
            this.CanBeSelected = true;
            IsUnimplementedView = true;
        }

        protected override async Task SendRefreshRendererAsync()
        {
            // All three conditions must hold; in this class only ProcessSelectionWithoutChildren
            // sets CanBeSelected to true.
            if (this.IsSelected && this.CanBeSelected && this.Messenger != null)
            {
                await this.Messenger
                    .Send(MessengerName.RendererLayout, MessageType.ChildSelected, this);
            }
        }
    }
}

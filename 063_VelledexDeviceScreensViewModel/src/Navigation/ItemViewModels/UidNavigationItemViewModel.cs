namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Status.StatusCodes;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.Messages;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Events;
    using Velledex.DeviceUI.UidRenderer.Common;
    using RendererLogEntry = Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Common.Events;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    /// <summary>
    /// Navigation-tree item bound to one device layout node. It keeps at most one content
    /// subscription, collects successful publishes for that subscription in a stack, and processes
    /// them on a background task. Two items count as equal when they are the same reference, or
    /// when both have a non-null NodeId and those NodeIds are equal.
    /// </summary>
    public class UidNavigationItemViewModel : NavigationItemViewModel, IUidRendererLayout, IEquatable<UidNavigationItemViewModel>, ISubscribable, IPublishing<PublishContentResult, SubscribeToModelGoneResult>
    #region Declaration
    {
        /// <summary>
        /// The device uid.
        /// </summary>
        private readonly IUidLayout deviceUid;

        /// <summary>
        /// The menu type
        /// </summary>
        private readonly DeviceMenu menuType;

        /// <summary>
        /// The root menu source type
        /// </summary>
        private MenuSourceType rootMenuSourceType;

        /// <summary>
        /// The nested item list factory
        /// </summary>
        private readonly IUidItemListProvider uidItemListProvider;

        /// <summary>
        /// The item view model factory.
        /// </summary>
        private readonly INavigationItemViewModelFactory navigationItemViewModelFactory;

        /// <summary>
        /// The root menu layout format.
        /// </summary>
        private readonly LayoutFormat rootMenuLayoutFormat;
        
        /// <summary>
        /// Root Menu Label
        /// </summary>
        private readonly string rootMenuLabel;

        protected IEventAggregator EventAggregator;

        /// <summary>
        /// The menu type item model handler
        /// </summary>
        private readonly INodeModelHandler nodeModelHandler;

        /// <summary>
        /// The OnlineSaveCancelServices object that wraps online save/cancel delegates.
        /// </summary>
        private readonly ISaveCancelServices saveCancelServices;

        /// <summary>
        /// The object to operate subscription.
        /// </summary>
        private object subLock = new object();

        /// <summary>
        /// The subscription id.
        /// </summary>
        private SubscriptionId subscriptionId;

        /// <summary>
        /// True if content publish is being processed.
        /// </summary>
        protected bool IsProcessingContentPublish;

        /// <summary>
        /// A value indicating whether this instance is unimplemented view.
        /// </summary>
        private bool isUnimplementedView;

        /// <summary>
        /// A concurrent stack for buffering published content results.
        /// </summary>
        protected readonly ConcurrentStack<PublishContentResult> PublishContentResultStack = new ConcurrentStack<PublishContentResult>();

        /// <summary>
        /// The root menu type(helps to identify RootMenus uniquely while, publishing content)
        /// </summary>
        private DeviceMenu rootMenuType;

        /// <summary> The node id</summary>
        private NodeId nodeId;

        /// <summary> The navigation Menu Guid</summary>
        private readonly Guid navigationMenuGuid;

        /// <summary>
        /// Object to use lock while executing push in PublishContentResultStack
        /// </summary>
        protected object PublishResultStackLock = new object();

        /// <summary>
        /// Launch Subwindow delegate
        /// </summary>
        private DelegateCommand launchSubWindowCommand;

        private readonly object publishedItemsSynchLock = new object();
        private bool isDisposed;
        #endregion

        #region Constructor

        /// <summary>
        /// uidLayout, uidItemListProvider and navigationItemViewModelFactory are null-checked here.
        /// eventAggregator is used further down without a check, so a null value fails at the
        /// CtrlShiftEvent subscription.
        /// </summary>
        public UidNavigationItemViewModel(string label, string navigationItemPath, IUidLayout uidLayout, IUidItemListProvider uidItemListProvider, INavigationItemViewModelFactory navigationItemViewModelFactory, LayoutFormat layoutFormat, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, string rootMenuLabel, DeviceMenu menu, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, INavigationMenuItemListBuilder navigationMenuItemListBuilder, string help, NodeId nodeId, IEventAggregator eventAggregator)
                                                             : base(label, navigationItemPath, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, navigationMenuItemListBuilder, help)
        {
            if (uidLayout is null)
            {
                throw new ArgumentNullException(nameof(uidLayout));
            }

            if (uidItemListProvider is null)
            {
                throw new ArgumentNullException(nameof(uidItemListProvider));
            }

            if (navigationItemViewModelFactory is null)
            {
                throw new ArgumentNullException(nameof(navigationItemViewModelFactory));
            }

            this.EventAggregator = eventAggregator;
            this.uidItemListProvider = uidItemListProvider;
            this.navigationItemViewModelFactory = navigationItemViewModelFactory;
            this.deviceUid = uidLayout;
            this.rootMenuLayoutFormat = layoutFormat;
            this.rootMenuLabel = rootMenuLabel;
            this.nodeModelHandler = nodeModelHandler;
            this.saveCancelServices = saveCancelServices;
            this.IsUnimplementedView = false;
            this.CanBeSelected = true;
            // RootMenuType and DevMenu both come from the same menu argument, so they start out
            // equal.
            this.RootMenuType = menu;
            // Initializing the guid for a navigation menu item.
            this.navigationMenuGuid = Guid.NewGuid();
            // Node Id for this node will be accessible after item tree build.
            this.NodeId = nodeId;
            this.menuType = menu;

            // subscribe to event for launching unsellectable menu items
            eventAggregator.GetEvent<CtrlShiftEvent>().Subscribe(ToggleDisplayOfSubWindowItem);
            LaunchSubWindowCommand = new DelegateCommand(ExecuteLaunchSubWindowsItemCommand, null);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is unimplemented view.
        /// </summary>
        public bool IsUnimplementedView
        {
            get { return this.isUnimplementedView; }
            private set { this.isUnimplementedView = value; }
        }

        /// <summary>
        /// Gets the root menu type.
        /// </summary>
        public DeviceMenu RootMenuType
        {
            get { return this.rootMenuType; }
            private set { this.rootMenuType = value; }
        }

        /// <summary>
        /// Gets the node id.
        /// </summary>
        public NodeId NodeId
        {
            get { return this.nodeId; }
            private set { this.nodeId = value; }
        }

        /// <summary>
        /// Gets the navigation menu guid.
        /// </summary>
        public Guid NavigationMenuGuid
        {
            get { return this.navigationMenuGuid; }
        }

        /// <summary>
        /// Gets the uid layout.
        /// </summary>
        protected IUidLayout UidLayout
        {
            get { return this.deviceUid; }
        }

        /// <summary>
        /// Gets the device menu.
        /// </summary>
        protected DeviceMenu DevMenu
        {
            get { return this.menuType; }
        }

        /// <summary>
        /// Gets the uid item list provider.
        /// </summary>
        protected IUidItemListProvider UidItemListProvider
        {
            get { return this.uidItemListProvider; }
        }

        /// <summary>
        /// Gets the navigation item view model factory.
        /// </summary>
        protected INavigationItemViewModelFactory NavigationItemViewModelFactory
        {
            get { return this.navigationItemViewModelFactory; }
        }

        /// <summary>
        /// Gets the root menu layout format.
        /// </summary>
        protected LayoutFormat LayoutFormat
        {
            get { return this.rootMenuLayoutFormat; }
        }

        /// <summary>
        /// Gets the root menu label.
        /// </summary>
        protected string RootMenuLabel
        {
            get { return this.rootMenuLabel; }
        }

        #endregion

        #region Private member function

        /// <summary>
        /// Toggle Sub Window Item icons in the navigation tree
        /// </summary>
        private void ToggleDisplayOfSubWindowItem(bool enable)
        {
            // the icon is allowed only for windows and dialogs
            if (this.deviceUid is IUidWindow || this.deviceUid is IUidDialog)
            {
                this.ShowSubWindowIcon = enable;
            }
            else
            {
                this.ShowSubWindowIcon = false;
            }
        }

        /// <summary>
        /// Executes the launch sub window command.
        /// </summary>
        private void ExecuteLaunchSubWindowsItemCommand(object parameter)
        {
            this.OpenSubWindowFromNavigation();
        }
        #endregion

        protected override MessengerName GetMessengerMemberName()
        {
            return MessengerName.NavigationControl;
        }

        protected override async Task SendRefreshRendererAsync()
        {
            // The refresh is skipped unless the item is selected, selectable and has a messenger.
            // The selection-changed event is published only after the base refresh has completed.
            if (this.IsSelected && this.CanBeSelected && this.Messenger != null)
            {
                await base.SendRefreshRendererAsync().ConfigureAwait(false);
                this.EventAggregator.GetEvent<NavigationSelectionChangedEvent>().Publish(this.RootMenuType);
            }
        }

        private void OpenSubWindowFromNavigation()
        {
            try
            {
                // Window is the fallback when deviceUid is null or matches none of the checks
                // below.
                LaunchItemType launchItemType = LaunchItemType.Window;
                SubWindowMessage subWindowMessage = null;

                // The checks run in order and a later match overwrites an earlier one. A node that
                // is also an IUidParameter therefore always launches as Parameter.
                if (this.deviceUid != null)
                {
                    if (deviceUid is IUidDialog)
                    {
                        launchItemType = LaunchItemType.Dialog;
                    }

                    if (deviceUid is IUidWindow)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (deviceUid is IUidMenu)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (deviceUid is IUidParameter)
                    {
                        launchItemType = LaunchItemType.Parameter;
                    }
                }

                // Offline menus pass the services as OfflineSaveCancelServices, and all other
                // menus pass them as OnlineSaveCancelServices. When saveCancelServices is null,
                // neither branch runs and subWindowMessage stays null.
                if (menuType == DeviceMenu.OfflineUid && this.saveCancelServices != null)
                {
                    subWindowMessage = new SubWindowMessage()
                    {
                        LaunchItemType = launchItemType,
                        LayoutFormat = rootMenuLayoutFormat,
                        UidBase = this.deviceUid,
                        RendererBootstrapper = this.nodeModelHandler.RendererBootstrapper,
                        OfflineSaveCancelServices = this.saveCancelServices,
                        NodeModelHandler = this.nodeModelHandler,
                        RendererBehavior = this.nodeModelHandler.RendererBehavior
                    };
                }
                else if (this.saveCancelServices != null)
                {
                    subWindowMessage = new SubWindowMessage()
                    {
                        LaunchItemType = launchItemType,
                        LayoutFormat = rootMenuLayoutFormat,
                        UidBase = this.deviceUid,
                        RendererBootstrapper = this.nodeModelHandler.RendererBootstrapper,
                        OnlineSaveCancelServices = this.saveCancelServices,
                        NodeModelHandler = this.nodeModelHandler,
                        RendererBehavior = this.nodeModelHandler.RendererBehavior
                    };
                }

                if (this.Messenger != null)
                {
                    Messenger.Send(MessengerName.AppWindow, MessageType.LaunchWindow, subWindowMessage);
                }
            }
            catch (Exception e)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, "OpenSubWindowFromNavigation", Common.LanguageResource.DeviceScreenResource.ErrorOnInvoke, e, ErrorDisposition.CloseSafely, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow);
            }
        }

        #region Command
        public DelegateCommand LaunchSubWindowCommand
        {
            get { return this.launchSubWindowCommand; }
            set { this.launchSubWindowCommand = value; }
        }
        #endregion
        /// <summary>
        /// Initializes items and sub items in this item.
        /// </summary>
        /// <returns>A task containing the status.</returns>
        public override async Task<Status> InitializeItemsAsync()
        {
            Status itemInitializerStatus = Status.CreateSuccessStatus();

            // Subscribing comes first so that the item is registered for publishes before anything
            // is rendered.
            itemInitializerStatus = Status.CombineStatuses(itemInitializerStatus, await this.InitiateSubscriptionAsync());

            // Initializes items in this item itself.
            itemInitializerStatus = Status.CombineStatuses(itemInitializerStatus, await this.InitializeItemsItselfAsync().ConfigureAwait(false));

            // The renderer is refreshed only when every combined status succeeded.
            if (itemInitializerStatus.IsSuccessful == true)
            {
                await this.SendRefreshRendererAsync();
            }

            return itemInitializerStatus;
        }

        /// <summary>
        /// Initializes items in this item itself.
        /// </summary>
        /// <returns>A task containing the status.</returns>
        private async Task<Status> InitializeItemsItselfAsync()
        {
            return await Task.FromResult(Status.CreateSuccessStatus());
        }

        public IUidBase GetUidNode()
        {
            return deviceUid;
        }

        /// <summary>
        /// Gets layout format
        /// </summary>
        public LayoutFormat GetMenuLayoutFormat()
        {
            return this.rootMenuLayoutFormat;
        }

        /// <summary>
        /// Perform unsubscription asynchronously.
        /// </summary>
        /// <returns>Result of subscription operation.</returns>
        public Task<Status> UnsubscribeAsync()
        {
            // The method returns null when no unsubscribe was attempted: no current subscription
            // id, a null deviceUid, or an exception.
            SingleResult<string> unsubscribeResult = null;

            try
            {
                // Initiate unsubscription only if subscriptionId is not null
                if (subscriptionId != null)
                {
                    // Buffered publishes are dropped before the unsubscribe call, so nothing
                    // queued under the old id gets processed later.
                    PublishContentResultStack.Clear();
                    IUidLayout indicator = deviceUid;
                    if (indicator != null)
                    {
                        unsubscribeResult = indicator.Unsubscribe(subscriptionId);
                    }

                    // UnsubscribeEvent is published only when the unsubscribe succeeded. A failure
                    // is logged at Information level only.
                    if (unsubscribeResult != null && unsubscribeResult.Status.IsSuccessful)
                    {
                        this.EventAggregator.GetEvent<UnsubscribeEvent>().Publish(subscriptionId);
                        subscriptionId = null;
                    }
                    else
                    {
                        Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("Item : {0} -- Unsubscription failed.", Label), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, System.Diagnostics.TraceEventType.Information));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("An exception occurred while subscribing to content. Exception: {0}.", e), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, System.Diagnostics.TraceEventType.Error));
            }

            return Task.FromResult(unsubscribeResult == null ? null : unsubscribeResult.Status);
        }

        /// <summary>
        /// Process a notification that subscription is gone
        /// </summary>
        /// <param name="subGoneResult"> The subscription gone result</param>
        public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
        {
            // A null result is only logged, and no UnsubscribeEvent is raised for it.
            if (subGoneResult != null)
            {
                RendererLogEntry.TopLevelContainerLogEntry logEntry = new RendererLogEntry.TopLevelContainerLogEntry(
                    string.Format("UidRootNaviItemVM receives notify subscription gone.\nLabel: {0}", this.Label) + string.Format("\nSubscription Id: {0}", subGoneResult.SubscriptionId),
                    new List<string>() { "UidRootNaviItemVm.NotifySubscriptionGone" },
                    TraceEventType.Error);
                logEntry.ExtendedProperties.Add("SubscriptionGoneStatus", subGoneResult.Status);

                Logger.Log(logEntry);
                // UnsubscribeEvent is published with the id from the result, whatever the status
                // inside that result.
                this.EventAggregator.GetEvent<UnsubscribeEvent>().Publish(subGoneResult.SubscriptionId);

                if (subGoneResult.Status.InnerStatuses.Any())
                {
                    // Only the first inner status whose data is an InformationModelStatus is
                    // examined.
                    var unsubscriptionSuccessStatus = subGoneResult.Status.InnerStatuses.FirstOrDefault((s) => s.StatusData is InformationModelStatus);

                    // When that status is ActiveSubscription, the loss is treated as the menu
                    // having been deleted.
                    if ((unsubscriptionSuccessStatus?.StatusData as InformationModelStatus?) == InformationModelStatus.ActiveSubscription)
                    {
                        Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("{0} -- This menu is deleted.", this.Label), new List<string>() { "UidRootNaviItemVM.NotifySubscriptionGone" }, TraceEventType.Error));
                    }
                }

                return;
            }

            Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("{0} -- Receives notify subscription gone but subscription gone result is NULL. There's something wrong here.", this.Label), new List<string>() { "UidRootNaviItemVM.NotifySubscriptionGone" }, System.Diagnostics.TraceEventType.Error));
        }

        /// <summary>
        /// Gets called when a publish happens.
        /// </summary>
        /// <param name="publishResult">The result to be published.</param>
        public void Publish(PublishContentResult publishResult)
        {
            if (publishResult is null)
            {
                throw new ArgumentNullException(nameof(publishResult));
            }

            var logHandleEntry = new DeviceScreensLogEntry.NavigationControlLogEntry(
                $"UidRootNaviItemVM receives a publish.\nLabel: {Label}" + $"\nSubscription Id: {publishResult.SubscriptionId}",
                new List<string> { "UidRootNaviItemVM.Publish" },
                TraceEventType.Information);
            logHandleEntry.ExtendedProperties.Add("PublishStatus", publishResult.Status);
            Logger.Log(logHandleEntry);

            // A result is buffered only when it succeeded and its id matches the current
            // subscription. Results for an older or unknown subscription, and failed ones, are
            // logged and dropped.
            if (publishResult.Status.IsSuccessful == true && publishResult.SubscriptionId == this.subscriptionId)
            {
                lock (PublishResultStackLock)
                {
                    PublishContentResultStack.Push(publishResult);
                }

                bool startProcessing = false;

                // The flag is tested and set under this lock, so only the first caller starts
                // processing. Later publishes are pushed onto the stack and left for the task that
                // is already running.
                lock (publishedItemsSynchLock)
                {
                    if (IsProcessingContentPublish == false)
                    {
                        var processLogEntry = new DeviceScreensLogEntry.NavigationControlLogEntry(
                            $"UidRootNaviItemVM process published data.\nLabel: {Label}" + $"\nSubscription Id: {publishResult.SubscriptionId}",
                            new List<string> { "UidRootNaviItemVM.Publish" },
                            TraceEventType.Information);
                        Logger.Log(processLogEntry);
                        this.IsProcessingContentPublish = true;
                        startProcessing = this.IsProcessingContentPublish;
                    }
                }

                if (startProcessing)
                {
                    // When this is not wrapped with Task.Run, SendRefreshToNavigationAsync and ProcessPublishContentAsync() stop new item container to go on refreshing.
                    Task.Factory.StartNew(async () => await this.ProcessPublishContentAsync(), TaskCreationOptions.LongRunning);
                }
            }
            else
            {
                this.Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry($"{this.Label} -- Disregard Published Data", new List<string> { "UidRootNaviItemVM.Publish" }, TraceEventType.Information));
            }
        }

        /// <summary>
        /// Processes published restart content.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        protected virtual async Task ProcessPublishContentAsync()
        {
            // Exceptions are logged here and never rethrown, because nothing observes this
            // background task.
            try
            {
                await this.SendRefreshToNavigationAsync();
            }
            catch (Exception ex)
            {
                var logEntry = new DeviceScreensLogEntry.ExceptionLogEntry(ex, this.GetType(), "NavigationControlViewModel::ProcessPublishContentAsync");
                logEntry.ExtendedProperties.Add("IsItemTreeFinished", this.IsItemTreeFinished);
                logEntry.ExtendedProperties.Add("PublishContentResultStack.Count", PublishContentResultStack.Count);
                Logger.Log(logEntry);
            }
            finally
            {
                // The flag is cleared in finally so that a failed run still lets the next publish
                // start processing, and results pushed meanwhile start a new run.
                bool restartProcessing;
                lock (publishedItemsSynchLock)
                {
                    restartProcessing = PublishContentResultStack.IsEmpty == false;
                    this.IsProcessingContentPublish = restartProcessing;
                }

                if (restartProcessing)
                {
                    Task.Factory.StartNew(async () => await this.ProcessPublishContentAsync(), TaskCreationOptions.LongRunning);
                }
            }
        }

        /// <summary>
        /// Gets whether the child items were rebuilt from the last publish taken.
        /// </summary>
        protected bool IsItemTreeFinished { get; private set; }

        /// <summary>
        /// Takes the latest publish buffered (older ones are dropped), builds the child items from its layout content and reconciles the children with them.
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private async Task SendRefreshToNavigationAsync()
        {
            PublishContentResult publishResult;
            lock (PublishResultStackLock)
            {
                PublishContentResultStack.TryPop(out publishResult);
                PublishContentResultStack.Clear();
            }

            this.IsItemTreeFinished = false;
            var layoutContent = publishResult?.ContentValue as IUidLayoutContent;
            if (layoutContent != null)
            {
                var specifier = new Specifiers.GetNavigationItemListFromLayoutContentSpecifier(layoutContent, this.rootMenuSourceType, this.LayoutFormat, this.ErrorHandler,
                    this.Messenger, this.RootMenuLabel, this.NavigationItemPath, this.DevMenu, this.SaveCancelServices, this.NodeModelHandler);
                var publishedItems = await this.NavigationMenuItemListBuilder.GetNavigationItemListFromLayoutContent(specifier).ConfigureAwait(false);
                await this.ProcessPublishedItemsAsync(publishedItems).ConfigureAwait(false);
                this.IsItemTreeFinished = true;
            }
        }

        /// <summary>
        /// Reconciles Children with the published set using the item's equality, so a child whose
        /// NodeId matches is kept rather than replaced. Every child must implement
        /// INavigationItemViewModelInitializer, or the cast below throws.
        /// </summary>
        protected async Task ProcessPublishedItemsAsync(ICollection<INavigationItemViewModel> publishedItems)
        {
            lock (publishedItemsSynchLock)
            {
                // Remove children which do not exist in the publish
                for (int i = Children.Count - 1; i >= 0; --i)
                {
                    var existingChild = Children[i];
                    if (publishedItems.Contains(existingChild) == false)
                    {
                        Children.RemoveAt(i);
                        (existingChild as IDisposable)?.Dispose();
                    }
                }
                // Add new children 
                var prunedChildren =
                    new FastThreadSafeCollection<INavigationItemViewModel>(Children.ToList());
                // New children are found against a snapshot of the pruned list. A published item
                // that equals an existing child is therefore skipped, and the existing instance
                // stays in the list.
                var newChildren = publishedItems.Where(_ => prunedChildren.Contains(_) == false);
                foreach (var childToInsert in newChildren)
                {
                    Children.Add(childToInsert);
                }
            }

            // Initialize new child items
            var initializeTaskList = new List<Task>();
            // Every child is initialized here, not just the ones that were added. Existing
            // children run their InitializeItemsAsync again, and it must tolerate repeat calls.
            // This loop runs outside the lock.
            foreach (var child in Children)
            {
                initializeTaskList.Add(child.InitializeItemsAsync());
            }

            await Task.WhenAll(initializeTaskList).ConfigureAwait(false);
        }

        #region ISubscribable

        /// <summary>
        /// Perform subscription asynchronously.
        /// </summary>
        public Task<Status> InitiateSubscriptionAsync()
        {
            // The method returns null when no subscribe was attempted: an id already exists,
            // deviceUid is null, or an exception was thrown.
            SingleResult<SubscriptionId> subscriptionResult = null;

            try
            {
                // The subscription happens only once. While subscriptionId is set, further calls
                // do nothing.
                if (subscriptionId == null)
                {
                    // The stack is cleared before subscribing so that any leftover results cannot
                    // be processed under the new id.
                    PublishContentResultStack.Clear();
                    IUidLayout indicator = deviceUid;

                    if (indicator != null)
                    {
                        subscriptionResult = indicator.SubscribeToContent(this, null);
                    }

                    Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("Item : {0} -- Subscription to Content Ended", Label), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, TraceEventType.Information));

                    if (subscriptionResult != null && subscriptionResult.Status.IsSuccessful)
                    {
                        // The id is stored before SubscribeEvent is published. Publish compares
                        // against this field, and any result that arrives before this assignment
                        // is dropped.
                        subscriptionId = subscriptionResult.Data;
                        Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("Item : {0} -- Active Subscription to Content", Label), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, TraceEventType.Information));

                        var subscriptionItem = new TrackedSubscriptionItem(
                            subscriptionId,
                            new List<string>() { "Label:" + this.Label,
                                    string.Format("RootMenuType:{0}", this.RootMenuType) 
                            }
                        );

                        EventAggregator.GetEvent<SubscribeEvent>().Publish(subscriptionItem);
                    }
                    else
                    {
                        Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("Item : {0} -- Inactive Subscription to Content", Label), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, TraceEventType.Information));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(new DeviceScreensLogEntry.NavigationControlLogEntry(string.Format("An exception occurred while subscribing to content. Exception: {0}.", e), new List<string>() { "UidRootNaviItemVm.InitiateSubscriptionAsync()" }, TraceEventType.Error));
            }

            return Task.FromResult(subscriptionResult == null ? null : subscriptionResult.Status);
        }

        #endregion ISubscribable

        protected override void Dispose(bool disposing)
        {
            // Repeat calls return at once, so children are disposed at most once.
            if (isDisposed)
            {
                return;
            }

            if (this.Children != null)
            {
                // Children are disposed only when disposing is true. The base Dispose runs in both
                // cases.
                if (disposing)
                {
                    foreach (var item in this.Children)
                    {
                        (item as IDisposable)?.Dispose();
                    }
                }
            }

            isDisposed = true;
            base.Dispose(disposing);
        }

        #region Implement Tree Model Equality Comparison Pattern

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="uidNavigationItemViewModel">The uid navigation item view model to compare.</param>
        /// <returns>True if the uidNavigationItemViewModel is equal to this instance, otherwise false.</returns>
        /// <remarks>This will consider if the two model items point to the same Uid and are of same reference for equality.</remarks>
        public bool Equals(UidNavigationItemViewModel uidNavigationItemViewModel)
        {
            // Uses the overloaded == operator, so the rules there apply: same reference, or equal
            // non-null NodeIds.
            return this == uidNavigationItemViewModel;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>True if the other is equal to this instance, otherwise false.</returns>
        /// <remarks>This will consider if the other object is of same reference for equality.</remarks>
        public override bool Equals(object other)
        {
            return this.Equals(other as UidNavigationItemViewModel);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Uses the NodeId hash when there is a NodeId, so equal items share a hash code. An
            // item without a NodeId uses the identity hash of this instance.
            int returnValue = 0;

            if (NodeId != null)
            {
                returnValue ^= NodeId.GetHashCode();
            }
            else
            {
                returnValue ^= RuntimeHelpers.GetHashCode(this);
            }

            return returnValue;
        }

        /// <summary>
        /// Overload the == operator.
        /// </summary>
        /// <param name="uidNavigationItemViewModel1">The device item 1.</param>
        /// <param name="uidNavigationItemViewModel2">The device item 2.</param>
        /// <returns>True if the device items are equal, otherwise false.</returns>
        public static bool operator ==(UidNavigationItemViewModel uidNavigationItemViewModel1, UidNavigationItemViewModel uidNavigationItemViewModel2)
        {
            if (ReferenceEquals(uidNavigationItemViewModel1, uidNavigationItemViewModel2))
            {
                return true;
            }

            if (uidNavigationItemViewModel1 is null)
            {
                return false;
            }

            if (uidNavigationItemViewModel2 is null)
            {
                return false;
            }

            // An item without a NodeId equals only itself. Two distinct items that both have a
            // null NodeId are not equal.
            if (uidNavigationItemViewModel1.NodeId == null)
            {
                return false;
            }

            if (uidNavigationItemViewModel2.NodeId == null)
            {
                return false;
            }

            return uidNavigationItemViewModel1.NodeId.Equals(uidNavigationItemViewModel2.NodeId);
        }

        /// <summary>
        /// Overload the != operator.
        /// </summary>
        /// <param name="uidNavigationItemViewModel1">The device item 1.</param>
        /// <param name="uidNavigationItemViewModel2">The device item 2.</param>
        /// <returns>True if the device items are NOT equal, otherwise false.</returns>
        public static bool operator !=(UidNavigationItemViewModel uidNavigationItemViewModel1, UidNavigationItemViewModel uidNavigationItemViewModel2)
        {
            return !(uidNavigationItemViewModel1 == uidNavigationItemViewModel2);
        }

        #endregion Implement Tree Model Equality Comparison Pattern
    }
}

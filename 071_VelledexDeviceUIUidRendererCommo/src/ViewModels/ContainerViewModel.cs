using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Threading.Tasks;

using System.Collections.Concurrent;
using System.Collections.Generic;


namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// A view model representing an item from a UID item
    /// </summary>
    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel, IItemViewModel, IDisposable, IContainSubWindowCallback, IParameterChangeNotification, IItemViewModelDataInitialization, ISubscribable, IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IUipLaunchCallback, IEquatable<ContainerViewModel>, IParameterValueChangeNotificationCallback, IItemBehavior
    {
        #region Members and properties

        #region Model- Eg- NodeId, Content, Label, Help etc.

        private readonly object _labelHelpLock = new object();
        private readonly object _contentLock = new object();

        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        public IDataPointParameterValueChangedCallback DataPointParameterValueChangedCallback { get; set; }

        public ItemCollection<IItemViewModel> ItemList { get => _itemList; set => RaiseAndSetIfChanged(nameof(ItemList), ref _itemList, value); }

        private ItemCollection<IItemViewModel> _itemList = new ItemCollection<IItemViewModel>();

        /// <summary>
        /// The label
        /// </summary>
        public string Label { get { return _label; } set { this.RaiseAndSetIfChanged(nameof(Label), ref this._label, value); } }

        /// <summary>
        /// The help text
        /// </summary>
        public string Help { get { return _help; } set { this.RaiseAndSetIfChanged(nameof(Help), ref this._help, value); } }

        public bool Visibility { get { return _visibility; } set { this.RaiseAndSetIfChanged(nameof(Visibility), ref this._visibility, value); } }

        public bool Validity { get { return _validity; } set { RaiseAndSetIfChanged(nameof(Validity), ref this._validity, value); } }

        /// <summary>
        /// NodeId raises no change notification, unlike Label or Visibility, so bindings do not see
        /// later changes to it.
        /// </summary>
        public NodeId NodeId { get => _nodeId; protected set => _nodeId = value; }

        /// <summary>
        /// Callback for launching a sub window.
        /// </summary>
        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get => _subWindowLaunchNotificationCallback; set => _subWindowLaunchNotificationCallback = value; }

        /// <summary>
        /// Callback for launching a UID.
        /// </summary>
        public IUipLaunchNotificationCallback UipLaunchNotificationCallback { get => _uipLaunchNotificationCallback; set => _uipLaunchNotificationCallback = value; }

        /// <summary>
        /// This heirarchy info of the current view model controller, If the container is not in any other container then this will be called as the layout heirarchy item .
        /// Every heirarchy item other than root will be in sets of pairs. With the exception of Root layout heirarchy items which have null containers
        /// Container A - LayoutHeirarchyItem 1    used when Container A is added to some other container
        /// Container of LayoutHeirarchyItem1 - Layout heirarchy item 2
        /// Container of Layout heirarchy item 2 - Layout heirarchy item 1   used when this view model iw a host
        /// Container of Layout heirarchy item 1 - null
        /// </summary>
        public ILayoutHeirarchyItem ContainerLayoutHeirarchy { get => _containerLayoutHeirarchy; set => RaiseAndSetIfChanged(nameof(ContainerLayoutHeirarchy), ref _containerLayoutHeirarchy, value); }

        /// <summary>
        /// The Layout manager for this View model
        /// </summary>
        public ILayoutManager<ILayoutItem> LayoutManager { get => _layoutManager; set => _layoutManager = value; }

        public ILayoutManagerFactory LayoutManagerFactory => _layoutManagerFactory;

        protected IUidBase UidNode;

        #endregion Model- Eg- NodeId, Content, Label, Help etc.

        private ILayoutManager<ILayoutItem> _layoutManager;
        private ILayoutContentProcessor _layoutContentProcessor;
        private ILayoutHeirarchyItem _containerLayoutHeirarchy;
        protected IUidContent Content;
        private string _label;
        private string _help;
        private bool _visibility;
        private bool _validity;
        private bool _isInitialized;
        private NodeId _nodeId;
        private ISubWindowLaunchNotificationCallback _subWindowLaunchNotificationCallback;
        private IUipLaunchNotificationCallback _uipLaunchNotificationCallback;

        #endregion Members and properties

        #region ViewModel
        protected readonly object _stateLock = new object();
        private readonly object _subscribeUnsubscribeLock = new object();
        protected bool IsProcessingContentPublish = false;
        private SubscriptionId _subscriptionId;

        
        private readonly object _contentModificationLock = new object();
        /// <summary>
        /// A stack hands out pending publish results newest first.
        /// </summary>
        private ConcurrentStack<PublishContentResult> _pendingPublishContentResultStateChanges = new ConcurrentStack<PublishContentResult>();
        private readonly Dictionary<string, IEnumerable<IActionBase>> _actionGroupIdAndActionsMap = new Dictionary<string, IEnumerable<IActionBase>>();
        private readonly object _actionGroupsLock = new object();
        
        protected readonly Dictionary<Guid, IPopulateItemsCallbackInfo> PopulateItemsCallbackInfos = new Dictionary<Guid, IPopulateItemsCallbackInfo>();
        
        private readonly Dictionary<IItemViewModel, List<ErrorState>> _errorDictionary;
        private List<ErrorState> _controllerErrors;
        private readonly ILayoutManagerFactory _layoutManagerFactory;
        protected IRendererBehavior RendererBehavior;
        protected readonly IActionNotificationService HostActionNotificationService;
        protected IEventAggregator EventAggregator;
        
        protected ContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator, bool isForBulkEdit = false) : base(logger)
        {
            if (uidItem == null)
            {
                throw new ArgumentNullException(nameof(uidItem));
            }

            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }

            // This check comes after base(logger) has already run with the argument, and unlike
            // the others it throws ArgumentException with the parameter name as the message.
            if (logger == null)
            {
                throw new ArgumentException(nameof(logger));
            }

            if (layoutManagerFactory == null)
            {
                throw new ArgumentNullException(nameof(layoutManagerFactory));
            }

            // A null event aggregator is accepted and not checked, unlike the other services.
            EventAggregator = eventAggregator;
            IsForBulkEdit = isForBulkEdit;
            // Every instance starts with the default online behavior; a different behavior has to
            // be assigned after construction.
            RendererBehavior = new DefaultOnlineRendererBehavior();
            HostActionNotificationService = hostActionNotificationService;
            UidNode = uidItem;
            // The view model starts in LoadingData and only leaves it through the load path; on
            // failure it moves to Error.
            State = ItemState.BusyOperation;
            _errorDictionary = new Dictionary<IItemViewModel, List<ErrorState>>();
            _controllerErrors = new List<ErrorState>();
            _layoutManagerFactory = layoutManagerFactory;
            // Identity, visibility and validity are read at once only when the node is a layout
            // summary; for any other node NodeId stays null and both flags stay false.
            if (UidNode is IUidLayoutSummary uidLayoutSummaryLocal)
            {
                NodeId = uidLayoutSummaryLocal.GetNodeId();

                var visibility = uidLayoutSummaryLocal.GetVisibility();
                // When the visibility or validity value cannot be extracted, the item is shown and
                // treated as valid by default.
                Visibility = ExtractData<bool>(visibility, true);

                var validity = uidLayoutSummaryLocal.GetValidity();
                Validity = ExtractData<bool>(validity, true);
            }            

           // The constructor never waits for this: loading runs on a pool thread, so Label, Help,
           // Content and Status may still be unset when construction returns, and an exception
           // thrown by LoadDataAsync moves the view model to Error instead of reaching the
           // caller.
           var loadTask = Task.Run(() => LoadDataAsync());
           loadTask.ContinueWith(t =>
           {
               Status = new Status(t.Exception?.GetBaseException().Message, StatusType.Failure, new List<Status>(), false);
               State = ItemState.Error;
               SetErrorState(ErrorState.ErrorLoading, true);
           }, TaskContinuationOptions.OnlyOnFaulted);
           // ConfigureAwait returns an awaitable that is not kept or awaited, so this line has no
           // effect on how the task runs.
           loadTask.ConfigureAwait(false);
        }
        #endregion ViewModel

        #region Event handling flow - Initialize our view model from UID nodes

        #region Methods to update the item list

        /// <summary>
        /// Replaces the item list of this View model or its sublayouts. When replacing this list, the list 
        /// should be the same as this view model stil represents the same UID item
        /// </summary>
        /// <param name="newItemCollection"></param>
        public void UpdateItemList(ICollection<IItemViewModel> newItemCollection)
        {
            if(newItemCollection == null)
            {
                throw new ArgumentNullException(nameof(newItemCollection));
            }

            // The cast throws InvalidCastException when the collection is not an
            // ItemCollection<IItemViewModel>; the instance is stored as passed, so later changes
            // by the caller show up in ItemList.
            ItemList = (ItemCollection<IItemViewModel>) newItemCollection;
        }

        #endregion Methods to update the item list

        /// <summary>
        /// Replaces the  this View model or its sublayouts. 
        /// </summary>
        /// <param name="newContentProcessor"></param>
        public void UpdateContentProcessor(ILayoutContentProcessor newContentProcessor)
        {
            if (newContentProcessor == null)
            {
                throw new ArgumentNullException(nameof(newContentProcessor));
            }

            // Only the stored processor is replaced; the layout manager and the item list are not
            // rebuilt here.
            _layoutContentProcessor = newContentProcessor;
        }
        #endregion Event handling flow - Initialize our view model from UID nodes

        #region Initialize

        protected virtual IRendererLayoutContentInfo CreateLayoutContentInfo(IUidContent content)
        {
            return new RendererLayoutContentInfo(content, IsReadOnly, View, IsWriteAsOnePopupAllowed,
                SubWindowLaunchNotificationCallback, this, this, UipLaunchNotificationCallback,
                LayoutRule, RendererBehavior);
        }

        protected virtual async Task LoadDataAsync()
        {
            IUidLayout<IUidLayoutContent> uidLayout = UidNode as IUidLayout<IUidLayoutContent>;
            // Throwing here happens inside the background task started by the constructor, so a
            // node that is not a layout fails the load without reaching the caller.
            if (uidLayout == null)
            {
                throw new ArgumentNullException(nameof(uidLayout));
            }

            // LoadUidContent takes the same lock again; Monitor locks are re-entrant on one
            // thread, so the nested lock does not deadlock. The lock keeps two loads from
            // interleaving their writes to Status, Content, Label and Help.
            lock (_contentModificationLock)
            {
                LoadUidContent(uidLayout);
            }
        }

        protected virtual void LoadUidContent(IUidLayout<IUidLayoutContent> uidLayout)
        {
            if (uidLayout == null)
            {
                throw new ArgumentNullException(nameof(uidLayout));
            }

            lock (_contentModificationLock)
            {
                var uidContent = uidLayout.GetContent();
                // Any one of these three failures ends the load: Content, Label and Help keep
                // their previous values, State becomes Error and the content-retrieval error flag
                // is raised.
                if (uidContent == null || !uidContent.Status.IsSuccessful || uidContent.Data == null)
                {
                    // The inner status list holds null when GetContent returned null, so code that
                    // reads the inner statuses must handle a null entry.
                    Status = new Status("Unsuccessful GetContent(...) result.", StatusType.Failure, new List<Status> { uidContent != null ? uidContent.Status : null }, false);
                    State = ItemState.Error;
                    SetErrorState(ErrorState.ErrorLoading, true);
                    return;
                }

                Status = uidContent.Status;
                Content = uidContent.Data;

                // The cast assumes the content returned by an IUidLayout<IUidLayoutContent> is
                // always an IUidLayoutContent; any other data type makes it throw.
                var label = ((IUidLayoutContent)Content).GetLabel();
                // A label or help text that cannot be read falls back to an empty string instead
                // of null, so bindings always get a string.
                Label = ExtractData(label, string.Empty);

                var help = ((IUidLayoutContent)Content).GetHelp();
                Help = ExtractData(help, string.Empty);
            }
        }
        #endregion Initialize

    }
}

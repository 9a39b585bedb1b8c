using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.CCS.Client;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;


namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// The view model generated in the renderer by getting the layout from the 
    /// TOP_LEVEL_MENU. It sits on the root of the tree
    /// </summary>
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, IDisposable,
        IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem,
        IActionStateNotification, IItemViewModelDataInitialization, ISubscribable, IItemBehavior
    {
        #region Fields

        /// <summary>
        /// Separate lock objects guard subscription, content and the UIP stack, so work on one does
        /// not block the others.
        /// </summary>
        private readonly object _subscriptionLockObj = new object();

        private readonly object _contentLockObj = new object();
        private readonly object _uipStackLockObj = new object();
        private ItemCollection<IItemViewModel> _itemList = new ItemCollection<IItemViewModel>();
        private readonly object _containerLayoutHeirarchy = new object();
        /// <summary>
        /// A concurrent stack holds published UIP content so it can be pushed and popped from
        /// publish callbacks on other threads.
        /// </summary>
        private readonly ConcurrentStack<PublishContentResult> _uipStack = new ConcurrentStack<PublishContentResult>();

        private IUidContent _content;
        private ILayoutHeirarchyItem _containerLayoutHeirarchyItem;
        private SubscriptionId _subscriptionId;
        private bool _isModified = false;
        private bool _initialized = false;
        private string _label;
        private string _help;

        private readonly object _executePostEditLockObj = new object();
        /// <summary>
        /// Actions to run after editing, grouped by item tag. The concurrent map allows lookups and
        /// additions from different threads.
        /// </summary>
        private readonly ConcurrentDictionary<string, IEnumerable<IActionBase>> _tagToActionListMap
            = new ConcurrentDictionary<string, IEnumerable<IActionBase>>();

        private readonly ConcurrentDictionary<string, IEnumerable<IActionBase>> _tagToPresPreEditActionListMap
            = new ConcurrentDictionary<string, IEnumerable<IActionBase>>();

        /// <summary>
        /// Errors are tracked per child item, while errors that belong to no child are kept in the
        /// root list.
        /// </summary>
        private readonly Dictionary<IItemViewModel, List<ErrorState>> _errorsByItem;

        private List<ErrorState> _rootErrors;

        private ExitAndPostEditActionExecutionStatus _exitAndPostEditActionStatus;

        protected IUid UidNode;
        protected IUidBase UidBaseNode;
        protected readonly ILayoutManagerFactory LayoutManagerFactory;
        protected readonly ILayoutManager<ILayoutItem> LayoutManager;
        protected ILayoutContentProcessor LayoutContentProcessor;
        protected ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback;
        protected IUipLaunchNotificationCallback UipLaunchNotificationCallback;
        protected IRendererBehavior RendererBehavior;

        private bool allItemsPageLoaded;
        private bool isPageScrollEnabled;
        private bool hasPage;
        private IRendererErrorNotificationCallback _rendererErrorNotificationCallback;
        private readonly IActionNotificationService _cpHostServices;
        private bool _disposed;
        private readonly IEventAggregator _eventAggregator;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Create a container view model for the top level menu
        /// </summary>
        /// <param name="layoutRuleFactory">The layout rule to apply</param>
        /// <param name="logger">Logging access</param>
        /// <param name="cpHostServices">CRE host services</param>
        /// <param name="layoutManagerFactory">The layout manager factory to apply</param>
        /// <param name="rendererBehavior">The renderer to use for actions</param>
        /// <param name="eventAggregator">The event aggregrator to use</param>
        /// <param name="isReadOnly">Whether this is a read-only container</param>
        /// <param name="view">The data source for the container</param>
        /// <param name="isWriteAsOnePopupAllowed">
        /// Whether the child items are displayed as a single popup with multiple pages
        /// </param>
        /// <param name="isBulkEditLayout">
        /// Whether the item is for layout
        /// </param>
        public TopLevelMenuViewModel(ILayoutRuleFactory layoutRuleFactory,
            ILogger logger,
            ICriticalParametersHostServices cpHostServices,
            ILayoutManagerFactory layoutManagerFactory,
            IRendererBehavior rendererBehavior,
            IEventAggregator eventAggregator,
            bool isReadOnly = false,
            ViewDataSource view = ViewDataSource.None,
            bool isWriteAsOnePopupAllowed = false,
            bool isBulkEditLayout =false)
        :base(logger)
        {
            // cpHostServices, layoutManagerFactory and rendererBehavior are required.
            // layoutRuleFactory is used at the end of the constructor without a check, so it must
            // also be non-null. eventAggregator is stored as given.
            if (cpHostServices == null)
                throw new System.ArgumentNullException("cpHostServices");

            if (layoutManagerFactory == null)
                throw new System.ArgumentNullException("layoutManagerFactory");

            if (rendererBehavior == null)
                throw new System.ArgumentException("rendererBehavior");

            _eventAggregator = eventAggregator;
            
            // The item reports LoadingChildItems until its children have been loaded and laid out.
            this.State = ItemState.BusyOperation;
            AllItemsPage = true;
            HasPage = false;

            IsReadOnly = isReadOnly;
            View = view;
            IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;

            this._errorsByItem = new Dictionary<IItemViewModel, List<ErrorState>>();
            this._rootErrors = new List<ErrorState>();

            this.LayoutManagerFactory = layoutManagerFactory;
            // This overload has no host services for window, UIP or error notifications, so those
            // callbacks start as null.
            this.SubWindowLaunchNotificationCallback = null;
            this.UipLaunchNotificationCallback = null;

            this.RendererErrorNotificationCallback = null;
            this.RendererBehavior = rendererBehavior;
            this._cpHostServices = cpHostServices;
            IsForBulkEdit = isBulkEditLayout;

            // The layout rule is created once and the layout manager is bound to it. LayoutManager
            // is readonly, so the rule cannot change for the lifetime of this instance.
            LayoutRule = layoutRuleFactory.CreateLayoutRule();
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        /// <summary>
        /// Creates a new container
        /// </summary>
        /// <param name="uidItem">The item to get from</param>
        /// <param name="layoutRuleFactory">The layout factory</param>
        /// <param name="logger">Logging access</param>
        /// <param name="hostServices">Host service access</param>
        /// <param name="layoutManagerFactory">layout manager access</param>
        /// <param name="rendererBehavior">set the renderer beahvior</param>
        /// <param name="isReadOnly">Whether this is a read-only container</param>
        /// <param name="view">The data source for the container</param>
        /// <param name="isWriteAsOnePopupAllowed">
        /// Whether the child items are displayed as a single popup with multiple pages
        /// </param>
        /// <param name="eventAggregator">The event aggregator to use</param>
        /// <param name="isBulkEditLayout">
        /// Whether the item is for layout
        /// </param>
        public TopLevelMenuViewModel(IUid uidItem,
                                     ILayoutRuleFactory layoutRuleFactory, 
                                     ILogger logger,
                                     IHostServices hostServices, 
                                     ILayoutManagerFactory layoutManagerFactory, 
                                     IRendererBehavior rendererBehavior,
                                     bool isReadOnly,
                                     ViewDataSource view,
                                     bool isWriteAsOnePopupAllowed,
                                     IEventAggregator eventAggregator,
                                     bool isBulkEditLayout =false)

            :base(logger)
        {
            if (hostServices == null)
                throw new ArgumentNullException("hostServices");

            if (layoutManagerFactory == null)
                throw new ArgumentNullException("layoutManagerFactory");

            if (rendererBehavior == null)
                throw new ArgumentException("rendererBehavior");

            _eventAggregator = eventAggregator;

            this.State = ItemState.BusyOperation;
            AllItemsPage = true;
            HasPage = false;

            IsReadOnly = isReadOnly;
            View = view;
            IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;

            this._errorsByItem = new Dictionary<IItemViewModel, List<ErrorState>>();
            this._rootErrors = new List<ErrorState>();

            this.LayoutManagerFactory = layoutManagerFactory;
            this.SubWindowLaunchNotificationCallback = hostServices;
            this.UipLaunchNotificationCallback = hostServices;
            // The explicit cast throws InvalidCastException when hostServices does not also
            // implement IRendererErrorNotificationCallback, so callers must pass an object that
            // does.
            this.RendererErrorNotificationCallback = (IRendererErrorNotificationCallback)hostServices;
            this._cpHostServices = hostServices;
            this.RendererBehavior = rendererBehavior;

            // This overload sets only UidNode; UidBaseNode stays null, and ProcessUidItemAsync
            // loads from UidNode alone.
            if (uidItem != null) this.UidNode = uidItem;
            IsForBulkEdit = isBulkEditLayout;

            LayoutRule = layoutRuleFactory.CreateLayoutRule();
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        /// <summary>
        /// Create from a UID node
        /// </summary>
        /// <param name="uidItem">source UID node</param>
        /// <param name="layoutRuleFactory">layout factory</param>
        /// <param name="logger">logger object</param>
        /// <param name="hostServices">host services accessor</param>
        /// <param name="isReadOnly">Whether this is a read-only container</param>
        /// <param name="view">The data source for the container</param>
        /// <param name="isWriteAsOnePopupAllowed">
        /// Whether the child items are displayed as a single popup with multiple pages
        /// </param>
        /// <param name="layoutManagerFactory">The management factory to use</param>
        /// <param name="rendererBehavior">set the renderer beahvior</param>
        /// <param name="eventAggregator">The event aggregator to use</param>
        /// <param name="isBulkEditLayout">
        /// Whether the item is for layout
        /// </param>
        public TopLevelMenuViewModel(IUidBase uidItem,
                                     ILayoutRuleFactory layoutRuleFactory, 
                                     ILogger logger,
                                     IHostServices hostServices, 
                                     ILayoutManagerFactory layoutManagerFactory, 
                                     IRendererBehavior rendererBehavior,
                                     bool isReadOnly,
                                     ViewDataSource view,
                                     bool isWriteAsOnePopupAllowed,
                                     IEventAggregator eventAggregator,
                                     bool isBulkEditLayout =false)
            :base(logger)
        {
            if (hostServices == null)
                throw new ArgumentNullException("hostServices");

            if (layoutManagerFactory == null)
                throw new ArgumentNullException("layoutManagerFactory");

            if (rendererBehavior == null)
                throw new ArgumentException("rendererBehavior");

            _eventAggregator = eventAggregator;
            
            this.State = ItemState.BusyOperation;
            AllItemsPage = true;
            HasPage = false;

            IsReadOnly = isReadOnly;
            View = view;
            IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;

            this._errorsByItem = new Dictionary<IItemViewModel, List<ErrorState>>();
            this._rootErrors = new List<ErrorState>();

            this.LayoutManagerFactory = layoutManagerFactory;
            this.SubWindowLaunchNotificationCallback = hostServices;
            this.UipLaunchNotificationCallback = hostServices;
            this.RendererErrorNotificationCallback = (IRendererErrorNotificationCallback)hostServices;
            this._cpHostServices = hostServices;
            this.RendererBehavior = rendererBehavior;
            IsForBulkEdit = isBulkEditLayout;

            // This overload sets only UidBaseNode. Post-edit actions are gathered only for nodes
            // set through this path.
            if (uidItem != null) this.UidBaseNode = uidItem;

            LayoutRule = layoutRuleFactory.CreateLayoutRule();
            LayoutManager = LayoutManagerFactory.CreateLayoutManager(LayoutRule);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the items of the container
        /// </summary>
        public ItemCollection<IItemViewModel> ItemList
        {
            get { return _itemList; }
            set { RaiseAndSetIfChanged(nameof(ItemList), ref _itemList, value); }
        }

        /// <summary>
        /// Gets or sets the content for the container
        /// </summary>
        public IUidContent Content
        {
            get { return _content; }
            set { RaiseAndSetIfChanged(nameof(Content), ref _content, value); }
        }

        /// <summary>
        /// Gets or sets whether the data in the contain has changed
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            set { RaiseAndSetIfChanged(nameof(IsModified), ref _isModified, value); }
        }

        /// <summary>
        /// Gets or sets the contianers label
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { RaiseAndSetIfChanged(nameof(Label), ref _label, value); }
        }

        /// <summary>
        /// Gets or sets the contianers help text
        /// </summary>
        public string Help
        {
            get { return _help; }
            set { RaiseAndSetIfChanged(nameof(Help), ref _help, value); }
        }

        /// <summary>
        /// Gets or sets the layout heirarchy
        /// </summary>
        public ILayoutHeirarchyItem ContainerLayoutHeirarchy
        {
            get { return _containerLayoutHeirarchyItem; }
            set { RaiseAndSetIfChanged(nameof(ContainerLayoutHeirarchy), ref _containerLayoutHeirarchyItem, value); }
        }

        /// <summary>
        /// IsAllItemsPageLoaded
        /// </summary>
        public bool AllItemsPage 
        {
            get { return allItemsPageLoaded; }
            set { RaiseAndSetIfChanged(nameof(AllItemsPage), ref allItemsPageLoaded, value); }
        }


        /// <summary>
        /// IsPageScrollEnabled
        /// </summary>
        public bool IsPageScrollEnabled
        {
            get { return isPageScrollEnabled; }
            set { RaiseAndSetIfChanged(nameof(IsPageScrollEnabled), ref isPageScrollEnabled, value); }
        }

        /// <summary>
        /// HasPage. This property is used to show SwitchToPage button
        /// </summary>
        /// 
        public bool HasPage
        {
            get { return hasPage; }
            set { RaiseAndSetIfChanged(nameof(HasPage), ref hasPage, value); }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Initializes the content from model
        /// </summary>
        /// <returns>The initialization status</returns>
        public virtual async Task<Status> InitializeAsync()
        {
            await ProcessUidItemAsync();

            //Identify if model is online
            if (((object)UidNode ?? UidBaseNode) == null)
            {
                return new Status(StatusType.Good);
            }

            //Subscribe to model value change
            var subscriptionResult = await InitiateSubscriptionAsync();

            // The subscription outcome becomes the initialization status, so a failed subscription
            // surfaces to the caller here.
            return subscriptionResult;
        }

        /// <summary>
        /// Releases the contents
        /// </summary>
        /// <returns>The release task</returns>
        public async Task ReleaseUiItemsAsync()
        {
            // Both nodes are cleared first. A later ProcessUidItemAsync then finds no node and
            // loads nothing.
            UidNode = null;
            UidBaseNode = null;
            if (Content != null)
            {
                // The subscription to the content is ended before the content is dropped.
                await UnsubscribeAsync();
            }
            // Content and the processor are cleared even when the content was not publishing, so
            // nothing from the released screen is reused.
            Content = null;
            LayoutContentProcessor = null;
        }

        protected async Task ProcessUidItemAsync()
        {
            // Detach from the previous content before loading new content. Otherwise the old
            // content would keep publishing to this view model alongside the new one.
            if (Content != null)
            {
                await UnsubscribeAsync();
            }

            if (UidNode != null)
            {                
                await LoadDataAsync();

                if (Content != null)
                {
                    // A new processor is created for every load, so the items are always made
                    // from the content just fetched.
                    LayoutContentProcessor = CreateLayoutContentProcessor();
                    await ExtractAndLayoutItemsAsync(null);
                }
            }
            // When both nodes are set, this block runs second and its content is the one left in
            // Content.
            if (UidBaseNode != null)
            {
                await LoadBaseDataAsync();

                if (Content != null)
                {
                    LayoutContentProcessor = CreateLayoutContentProcessor();
                    await ExtractAndLayoutItemsAsync(UidBaseNode);
                }
            }
        }
        void PopulateTagActionsMap()
        {
            // Post-edit actions are gathered only for edit-display nodes, and only while no exit
            // or post-edit execution has begun (status None). The cast below assumes the content
            // of such a node implements IUidEditDisplayContent.
            if (UidBaseNode is IUidEditDisplay &&
                _exitAndPostEditActionStatus == ExitAndPostEditActionExecutionStatus.Initialized)
            {
                var postEditList = ((IUidEditDisplayContent)Content).GetPostEditActionList();
                if (((StatusResult)postEditList).Status.IsSuccessful)
                {
                    // The list is materialised with ToList so the stored value is a fixed snapshot
                    // and is not re-enumerated later.
                    var postEditResultList = postEditList.ItemsList.Select(o => o.Data).Cast<IActionBase>().ToList();
                    if (postEditResultList.Any())
                    {
                        // The map is keyed by Label. TryAdd keeps the first list stored for a
                        // label and ignores later ones. An empty action list is never stored. A
                        // null Label makes ConcurrentDictionary throw ArgumentNullException.
                        _tagToPresPreEditActionListMap.TryAdd(Label, postEditResultList);
                    }
                }
            }
        }

        #region ItemsPopulation

        /// <summary>
        /// The base implementation yields no items; derived view models return the real child
        /// items.
        /// </summary>
        protected virtual async Task<ICollection<IItemViewModel>> PopulateItemsAsync()
        {
            return new List<IItemViewModel>();
        }

        /// <summary>
        /// Handles layout and organization of the content
        /// </summary>
        /// <param name="itemCollection">The items to layout</param>
        /// <returns>An awaitable task with the layout result</returns>
        public virtual async Task<ProcessLayoutResult> ProcessLayoutAsync(ICollection<IItemViewModel> itemCollection)
        {
            ProcessLayoutResult result = null;
            try
            {
                // No parent is passed for the layout (null), because this container sits at the
                // root of the tree.
                var layoutHeirarchy = await LayoutManager.ProcessItemsAsync(itemCollection.OfType<ILayoutItem>().ToList());

                if (layoutHeirarchy != null)
                {
                    var laidOutItems = new ItemCollection<IItemViewModel>();
                    foreach (var item in itemCollection)
                    {
                        laidOutItems.Add(item);
                    }

                    this.ItemList = laidOutItems;
                    ContainerLayoutHeirarchy = layoutHeirarchy;
                    result = new ProcessLayoutResult(new Status(null, StatusType.Success, true));
                }
                else
                {

                    // On failure the current list is emptied in place rather than replaced, so
                    // bindings to the existing collection see the items disappear.
                    this.ItemList.Clear();
                    result = new ProcessLayoutResult(new Status(null, StatusType.Failure, false));
                }

                return result;

            }
            catch (Exception exp)
            {
                // The message carries both the text and the stack trace because only this string
                // is logged. The original exception is kept as the inner exception of the rethrow.
                var msg = $"Exception occurred while processing UI Layout {exp.Message} Stack trace : {exp.StackTrace}";
                Logger.Log(new LogEntry(msg, System.Diagnostics.TraceEventType.Critical));
                throw new Exception(msg, exp);

            }
        }



        #endregion ItemsPopulation
        #endregion Methods
    }
}

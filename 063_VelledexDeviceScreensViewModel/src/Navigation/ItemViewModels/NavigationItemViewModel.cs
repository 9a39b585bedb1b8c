using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common.Command;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    /// <summary>
    /// Base class for all view models that represent a navigation item
    /// </summary>
    public abstract class NavigationItemViewModel : DeviceScreenBaseViewModel, INavigationItemViewModel, INavigationItemViewModelInitializer, IMessengerMember
    {
        #region Locals

        //required for thread synchronization
        private readonly object _syncLocalChildren = new object();
        private readonly object _syncLocks = new object();

        //flag to track disposal has been called
        private bool _isDisposed;

        private readonly ISaveCancelServices _saveCancelServices;
        private FastThreadSafeCollection<INavigationItemViewModel> _children;

        private string _label;
        private string _help;
        private bool _isExpanded;
        private string _navigationItemPath;
        private IDeviceMessenger _messenger;
        private bool _isDataGood;
        private bool _showSubWindowIcon;
        private bool _isMainMenu;
        private bool _canBeSelected;
        private bool _isSelected;
        private bool _doneLoading;
        private bool _isUidTable;
        private ICommand _refreshRendererCommand;
        /// <summary>
        /// Gets the node model handler.
        /// </summary>
        protected readonly INodeModelHandler NodeModelHandler;

        /// <summary>
        /// The navigation menu item list builder
        /// </summary>
        protected readonly INavigationMenuItemListBuilder NavigationMenuItemListBuilder;

        #endregion

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="label">The label for the navigational menu item</param>
        /// <param name="navigationItemPath">The menu item path to this navigation item e.g. Home\\Diagnostic\\Status </param>
        /// <param name="logger">The logger</param>
        /// <param name="deviceScreenErrorHandler">The error handler.</param>
        /// <param name="messenger">The messenger used to communicate with the rest of the device screens</param>
        /// <param name="saveCancelServices">The save cancel services</param>
        /// <param name="nodeModelHandler">Handles interation with the node model</param>
        /// <param name="navigationMenuItemListBuilder">Handles the building of the navigation menu child items</param>
        /// <param name="help">Help string for the tooltip</param>
        protected NavigationItemViewModel(string label, string navigationItemPath, ILogger logger,
            IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, INavigationMenuItemListBuilder navigationMenuItemListBuilder, string help)

            : base(logger, deviceScreenErrorHandler)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            // An empty path is rejected as well as null, because the selection and label methods
            // split this path.
            if (string.IsNullOrEmpty(navigationItemPath))
            {
                throw new ArgumentNullException("navigationItemPath");
            }

            Label = label;
            Help = help;
            NavigationItemPath = navigationItemPath;
            IsDataGood = true;
            ShowSubWindowIcon = false;
            IsMainMenu = false;
            _saveCancelServices = saveCancelServices;
            // The command only queues the refresh on a pool thread; SendRefreshRendererAsync sends
            // it only while this entry is selected.
            RefreshRendererCommand = new CommonAsyncCommand(target => RefreshUidRendering(target));

            NodeModelHandler = nodeModelHandler;
            NavigationMenuItemListBuilder = navigationMenuItemListBuilder;

            //wire up the device messenger
            messenger.Register(this);
            _messenger = messenger;

        }

        /// <summary>
        /// Determines if the view model can transition to the selected item
        /// </summary>
        /// <returns>true or false</returns>
        public bool CanTransitionToSelectedItem()
        {
            bool returnValue = true;
            if (_saveCancelServices != null)
            {
                // The prompt appears only while an edit is pending; with no pending edit the
                // switch is always allowed.
                if (_saveCancelServices.IsEditInProgress)
                {
                    // Now we need to know if the user can transition views.
                    PromptMessage message = new PromptMessage
                                                {
                                                    Button = PopUpMessageButton.YesNoCancel,
                                                    MessageContent = DeviceScreenResource.ConfirmMessage,
                                                    MessageTitle = DeviceScreenResource.DeviceScreen,
                                                    Severity = PopoUpMessageSeverity.Warning
                                                };

                    // Result is read straight after Send, so this relies on the error messenger
                    // filling in the user's answer before Send returns. Any answer other than Yes,
                    // No or Cancel leaves the edits untouched and still allows the switch.
                    Messenger.Send(MessengerName.DeviceScreenErrorHandler, MessageType.Warning, message);
                    switch (message.Result)
                    {
                        case UserInteractionResult.No:
                            // No discards the pending edits and Yes saves them. Either way the
                            // switch goes ahead, and only Cancel blocks it.
                            _saveCancelServices.HandleServiceOperation(new CancelChangesData(NodeModelHandler as IEditableNodeModelHandler));
                            break;

                        case UserInteractionResult.Yes:
                            _saveCancelServices.HandleServiceOperation(new SaveChangesData(NodeModelHandler as IEditableNodeModelHandler));
                            break;

                        case UserInteractionResult.Cancel:
                            returnValue = false;
                            break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Method used to refresh UID rendering.
        /// </summary>
        /// <returns>It will return a task handle</returns>
        protected virtual async Task SendRefreshRendererAsync()
        {
            if (IsSelected && Messenger != null)
            {
                await Messenger.Send(MessengerName.CurrentSelectionSendMessenger, MessageType.CurrentSelected, this).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Method to Identify the node is having an editable table and should be rendered
        /// </summary>
        /// <param name="uidNode">IUidNode, only IUidBase value can be passed</param>
        /// <returns>Boolean value determines the node to render or not</returns>
        public Task<bool> IsNodeRenderable(IUidBase uidNode)
        {
            // The table flag is reset on every call, so it reflects only the node passed in most
            // recently.
            _isUidTable = false;
            Task<bool> isNodeRenderable = Task.FromResult(false);
            IUidLayout<IUidLayoutContent> uidLayout = uidNode as IUidLayout<IUidLayoutContent>;
            if (uidLayout != null)
            {
                if (uidLayout is IUidTable)
                {
                    _isUidTable = true;
                }

                SingleResult<IUidLayoutContent> getLayoutResult = uidLayout.GetContent();
                if (getLayoutResult.Status.IsSuccessful)
                {
                    ResultList<IUidBase> uidLayoutResultList = getLayoutResult.Data.GetItems();
                    if (uidLayoutResultList.ItemsList.Count > 0)
                    {
                        // The node can be rendered only when at least one item loaded successfully
                        // and is not a window, dialog or menu; those open elsewhere and are not
                        // drawn inline.
                        isNodeRenderable = Task.FromResult(uidLayoutResultList.ItemsList.Any(x => x.Status.IsSuccessful && !(x.Data is IUidWindow) && !(x.Data is IUidDialog) && !(x.Data is IUidMenu)));
                    }
                    else
                    {
                        // A layout with no items at all still counts as renderable.
                        isNodeRenderable = Task.FromResult(true);
                    }
                }
            }

            return isNodeRenderable;
        }
        #region Properties

        /// <summary>
        /// The Child navigation items
        /// </summary>
        public FastThreadSafeCollection<INavigationItemViewModel> Children
        {
            get
            {
                lock (_syncLocalChildren)
                {
                    return _children;
                }
            }

            private set
            {
                lock (_syncLocalChildren)
                {
                    _children = value;
                }

                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Child method used to set the children
        /// </summary>
        /// <param name="children">Node Children</param>
        protected void SetChildren(IEnumerable<INavigationItemViewModel> children)
        {
            // The cast throws InvalidCastException unless the sequence really is a
            // FastThreadSafeCollection; a null argument clears the children.
            Children = (FastThreadSafeCollection<INavigationItemViewModel>)children;
        }

        /// <summary>
        /// The save cancel services
        /// </summary>
        protected internal ISaveCancelServices SaveCancelServices
        {
            get
            {
                return _saveCancelServices;
            }
        }

        /// <summary>
        /// The marked up label
        /// </summary>
        public string Label
        {
            get
            {
                return _label;
            }

            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        /// <summary>
        /// Help string
        /// </summary>
        public string Help
        {
            get
            {
                return _help;
            }

            set
            {
                _help = value;
                OnPropertyChanged("Help");
            }
        }

        /// <summary>
        /// Whether the navigation item should be expanded
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }

            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Gets the kind of the navigation item: the name of its view model class.
        /// </summary>
        public string NavigationItemKind
        {
            get { return this.GetType().Name; }
        }

        /// <summary>
        /// The full path to this navigation item, e.g  Home\Diagnostic\Status
        /// </summary>
        public string NavigationItemPath
        {
            get
            {
                return _navigationItemPath;
            }

            private set
            {
                _navigationItemPath = value;
            }
        }

        /// <summary>
        /// Whether the data associated with this view model data is valid
        /// </summary>
        public bool IsDataGood
        {
            get
            {
                return _isDataGood;
            }

            set
            {
                if (_isDataGood == value)
                {
                    return;
                }

                _isDataGood = value;
                OnPropertyChanged("IsDataGood");
            }
        }

        /// <summary>
        /// Last time the data was known to be good.
        /// </summary>
        public DateTime LastTimeDataValid { get; set; }

        /// <summary>
        /// Whether the a sub-screen is available
        /// </summary>
        public bool ShowSubWindowIcon
        {
            get
            {
                return _showSubWindowIcon;
            }

            set
            {
                if (_showSubWindowIcon == value)
                {
                    return;
                }

                _showSubWindowIcon = value;
                OnPropertyChanged("ShowSubWindowIcon");
            }
        }

        /// <summary>
        /// Whether this navigation item is shown in the top level of the navigation menu
        /// </summary>
        public bool IsMainMenu
        {
            get
            {
                return _isMainMenu;
            }

            set
            {
                if (_isMainMenu == value)
                {
                    return;
                }

                _isMainMenu = value;
                OnPropertyChanged("IsMainMenu");
            }
        }

        /// <summary>
        /// Whether this menu can be selected
        /// </summary>
        public bool CanBeSelected
        {
            get
            {
                return _canBeSelected;
            }

            set
            {
                _canBeSelected = value;
                OnPropertyChanged("CanBeSelected");
            }
        }

        /// <summary>
        /// Whether this menu is selected
        /// </summary>
        public bool IsSelected
        {
            get
            {
                bool isSelected;

                lock (_syncLocks)
                {
                    isSelected = _isSelected;
                }

                return isSelected;
            }

            set
            {
                lock (_syncLocks)
                {
                    _isSelected = value;
                    // The change notification is raised inside the lock, so handlers run while the
                    // lock is held.
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Has this item and all its children finished loading
        /// </summary>
        public bool DoneLoading
        {
            get
            {
                return _doneLoading;
            }

            set
            {
                _doneLoading = value;
                OnPropertyChanged("DoneLoading");
            }
        }

        /// <summary>
        /// Whether this UID node is of type IUidTable
        /// </summary>
        public bool IsUidTable
        {
            get { return _isUidTable; }
            set { _isUidTable = value; }
        }
        #endregion

        #region Implement IDeviceMember

        /// <summary>
        /// Messenger to be used within the ViewModel
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get
            {
                return _messenger;
            }

            set
            {
                _messenger = value;
            }
        }

        /// <summary>
        /// Member name is used dispatch messages
        /// </summary>
        public MessengerName MemberName
        {
            get { return GetMessengerMemberName(); }
        }

        /// <summary>
        ///  use to receive message from the other devicescreens
        /// </summary>
        /// <param name="type">the message type</param>
        /// <param name="message">the message object</param>
        public void Receive(MessageType type, object message)
        {
        }

        #endregion

        #region INavigationItemViewModel

        /// <summary>
        /// Method used to select the first selectable menu
        /// </summary>
        /// <returns>true if submenu present else false</returns>
        public virtual bool SelectFirstSelectableMenu()
        {
            bool returnValue = false;
            int childCount = 0;

            if (CanBeSelected)
            {
                IsSelected = true;
                if (IsUidTable)
                {
                    // Only a single-segment path (a root entry) drills into its children; deeper
                    // table entries stay selected themselves and are announced below. An empty
                    // path gives zero segments and matches neither branch, so nothing more is
                    // selected and the result stays false.
                    List<string> navigationItemPaths = NavigationItemPath.Split(new[] { '\\' }).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    if (navigationItemPaths.Count == 1)
                    {
                        if (Children == null || Children.Count <= 0)
                        {
                            // Blocks the calling thread until the children are built, so the
                            // recursive call below sees the loaded list. It recurses only when
                            // Children is no longer null or empty; if loading leaves it null or
                            // empty the result stays false.
                            InitializeItemsAsync().Wait();
                            if (Children != null && Children.Count > 0)
                            {
                                // This recursion repeats the check above and now takes the branch
                                // that selects the first child.
                                returnValue = SelectFirstSelectableMenu();
                            }
                        }
                        else
                        {
                            IsExpanded = true;
                            // The root table entry hands its selection to its first child, so it
                            // is cleared here before the child is selected.
                            IsSelected = false;
                            returnValue = Children.First().SelectFirstSelectableMenu();
                        }
                    }
                    else if (navigationItemPaths.Count > 1)
                    {
                        returnValue = true;
                        IsSelected = true;
                        if (Children != null && Children.Count > 0)
                        {
                            IsExpanded = true;
                        }

                        // The selection message is sent on a pool thread and not awaited, so this
                        // method returns before receivers have seen it.
                        Task.Run(() => Messenger
                                        .Send(MessengerName.CurrentSelectionSendMessenger, MessageType.CurrentSelected, this).ConfigureAwait(false));
                    }
                }
                else
                {
                    returnValue = true;
                    Task.Run(() => Messenger
                                    .Send(MessengerName.CurrentSelectionSendMessenger, MessageType.CurrentSelected, this).ConfigureAwait(false));
                }
            }
            else
            {
                // A non-selectable entry is only a container: it expands and passes selection down
                // to its first child, loading children first when there are none.
                IsExpanded = true;
                if (Children == null || Children.Count <= 0)
                {
                    InitializeItemsAsync().Wait();
                    if (Children != null && Children.Count > 0)
                    {
                        returnValue = SelectFirstSelectableMenu();
                    }
                }
                else
                {
                    returnValue = Children.First().SelectFirstSelectableMenu();
                }
            }

            var children = Children;
            if (children != null)
            {
                // A snapshot of the list is taken so the count logged below is not affected by
                // items added or removed during logging.
                var childrenSnapshot = children.ToList();
                childCount = childrenSnapshot.Count();
            }

            LogEntry logEntry = new NavigationControlLogEntry(
                        "Navigation Item \"" +
                        NavigationItemPath +
                        "\" do the SelectFirstSelectableMenu()" +
                        string.Format("\nCanBeSelected: {0} ", CanBeSelected) +
                        string.Format("\nIsExpanded: {0} ", IsExpanded) +
                        string.Format("\nChildCount: {0}", childCount)
                        + string.Format("\nIs NavigationalItem Successfully Selected: {0}", returnValue),
                        new List<string> { "NavigationalItem : \"" + NavigationItemPath + "\"" },
                        TraceEventType.Information);
            Logger.Log(logEntry);

            return returnValue;
        }

        /// <summary>
        /// Selects the specified menu
        /// </summary>
        /// <param name="navigationItemPath">path to the navigation item</param>
        /// <returns>returns true if successful</returns>
        public virtual async Task<bool> SetSelectedMenuAsync(string navigationItemPath)
        {
            bool returnValue = false;
            // This is a plain substring match, not a segment match. For example,
            // "Home\Diagnostic\Status" contains "Home\Diagnostic", so every ancestor on the path
            // answers true and expands. A sibling such as "Home\Diag" also matches, because it is
            // a prefix of the text.
            if (navigationItemPath.Contains(NavigationItemPath))
            {
                CanBeSelected = true;
                IsExpanded = true;
                returnValue = true;

                // The message is sent only for the entry whose path equals the requested one.
                // When the paths differ the entry is marked selectable and expanded, and the
                // search goes on in its children.
                if (NavigationItemPath == navigationItemPath)
                {
                    await Task.Run(() => Messenger
                                    .Send(MessengerName.CurrentSelectionSendMessenger, MessageType.CurrentSelected, this).ConfigureAwait(false));
                }
                else if (Children != null)
                {
                    foreach (var child in Children.ToList())
                    {
                        await child.SetSelectedMenuAsync(navigationItemPath);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Method to unselect the items from the root level
        /// It will traverse the hierarchy to reach the leaf nodes
        /// and unselect the current selected item.
        /// </summary>
        /// <returns>It will return a task object</returns>
        public async Task UnSelectItemsAsync()
        {
            bool returnValue = false;
            // The search stops at the first selected entry found and does not descend below it.
            if (IsSelected)
            {
                IsSelected = false;
                returnValue = true;
            }

            if (Children != null)
            {
                // A snapshot is taken so the list can change during the awaits without breaking
                // the enumeration.
                var childrenList = Children.ToList();
                foreach (var child in childrenList)
                {
                    // Once this entry has been unselected the loop breaks on the first pass, so
                    // its children are not visited. Otherwise each child is searched in turn; the
                    // walk goes through all of them, because a child's result is not returned.
                    if (!returnValue)
                    {
                        await child.UnSelectItemsAsync().ConfigureAwait(false);
                    }
                    else // found current selected  items just unselect it.
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Method used to retrieve the root navigation menu label
        /// </summary>
        /// <returns>It will return the root navigation menu</returns>
        public virtual string GetRootNavigationMenuLabel()
        {
            // Empty segments are dropped, so leading, trailing or doubled backslashes do not shift
            // the index. For example, "Home\Diagnostic\Status" returns "Diagnostic", the segment
            // after the first. A one-segment path returns that segment, and an empty path returns
            // null.
            List<string> navigationItemPaths = NavigationItemPath.Split(new[] { '\\' }).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (navigationItemPaths.Count >= 2)
            {
                return navigationItemPaths[1];
            }

            return navigationItemPaths.FirstOrDefault();
        }

        /// <summary>
        /// Method used to get the full path
        /// </summary>
        /// <returns>It will return the full path</returns>
        public string GetMenuPath()
        {
            return NavigationItemPath;
        }

        #endregion

        #region Non-Public

        /// <summary>
        /// Returns the messenger member name
        /// </summary>
        /// <returns></returns>
        protected abstract MessengerName GetMessengerMemberName();

        /// <summary>
        /// Method to Initialize the Items
        /// </summary>
        /// <returns>Task object</returns>
        public abstract Task<Velledex.CCS.Common.Status.Status> InitializeItemsAsync();

        /// <summary>
        /// Method to clean up the class
        /// </summary>
        /// <param name="disposing">Flag to determine to cleanup the resource</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose does nothing, so children and the messenger registration are
            // released only once.
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (Children != null)
                {
                    if (Children.Any())
                    {
                        foreach (var child in Children)
                        {
                            var disposableChild = child as IDisposable;
                            if (disposableChild != null)
                            {
                                disposableChild.Dispose();
                            }
                        }

                        // Children are disposed before being removed so each one can release its
                        // own resources. An empty collection is neither cleared nor disposed here.
                        Children.RemoveAllItems();
                        Children.Dispose();
                    }
                }

                var messenger = Messenger;
                if (messenger != null)
                {
                    messenger.Unregister(this);
                }
            }

            _isDisposed = true;

            base.Dispose(disposing);
        }
        #endregion

        #region Uid Renderer Refresh 

        /// <summary>
        /// Gets or sets the refresh renderer command.
        /// </summary>
        /// <value>
        /// The refresh renderer command.
        /// </value>
        public ICommand RefreshRendererCommand
        {
            get
            {
                return _refreshRendererCommand;
            }

            set
            {
                RaiseAndSetIfChanged(() => RefreshRendererCommand, ref _refreshRendererCommand, value);
            }
        }

        /// <summary>
        /// Refresh the Uid Renderer
        /// </summary>
        /// <param name="data">It will have the object</param>
        private void RefreshUidRendering(object data)
        {
            // The refresh runs without being awaited, so the command returns at once and any
            // exception stays on the returned task.
            Task.Run(async () => await SendRefreshRendererAsync().ConfigureAwait(false));
        }
        #endregion
    }
}

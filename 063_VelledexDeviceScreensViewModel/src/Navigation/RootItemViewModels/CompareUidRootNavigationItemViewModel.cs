using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// Class for managing a Device Menu Tree Root item.
    /// This class also manages the view for it's tree representation and the
    /// menu item list requirements to update the Navigation Menu Tree and the Device Screen View.
    /// </summary>
    public class CompareUidRootNavigationItemViewModel : CompareRootNavigationItemViewModel, ICompareRendererLayout
    {
        //CCSP-29576 info {private, THREADSAFE -- Protected through the data lock}
        private IUidBase uidBase;
        //CCSP-29576 info {private, THREADSAFE -- Protected through the data lock}
        private IUid uid;
        //CCSP-29576 info {private, THREADSAFE -- Protected through the data lock}
        private IUid uidToCompare;

        /// <summary>
        /// Flag if the view has a class that implements the INavigationUpdate Interface.
        /// </summary>
        private bool isUnimplementedView;

        // CCSP-8781: The following are for error handling purposes.
        private readonly ICompareNavigationItemViewModelFactory navigationItemViewModelFactory;
        private readonly ICompareNavigationMenuItemListBuilder navigationMenuItemListBuilder;
        private readonly MenuSourceType menuSourceType;
        // CCSP-9201: This is for handling Timeout exception for condition where the connection has high latency
        private readonly bool isHighLatency;
        private readonly Protocol deviceProtocol;
        private readonly object dataLockObject = new object();
        //CCSP-29576 info {Readonly but initialized with a new object - no modification, only a request}
        private readonly object editLockObject = new object();
        /// <summary>
        /// The Uid View for this navigation menu item.
        /// </summary>
        //CCSP-29576 info {private, THREADSAFE -- Protected through the edit lock}
        private IView uidView;

        private readonly ICompareRendererBehavior uidRenderer;
        private readonly IEventAggregator eventAggregator;

        //CCSP-45745 :Clicking Parameter Compare tree item renders blank view
        private readonly System.Guid navigationMenuGuid;
        /// <summary>
        /// Gets or sets a value indicating whether this menu item is a view that handles IUnimplemented interface
        /// and supports Save/Cancel/Edit buttons.
        /// </summary>
        public bool IsUnimplementedView
        {
            get
            {
                return isUnimplementedView;
            }

            protected set
            {
                isUnimplementedView = value;
            }
        }

        /// <summary>
        /// Navigation Menu GUID is used while saving local bookmarks and also when applying changes in parameter compare screen
        /// </summary>
        public Guid NavigationMenuGuid
        {
            get { return navigationMenuGuid; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareUidRootNavigationItemViewModel"/> class.
        /// </summary>
        /// <param name="label">The label for this menu item which represents the displayed text.</param>
        /// <param name="navigationItemPath">The logical navigation item path for this item.</param>
        /// <param name="compareFromTopLevelFunctionalGroup">Top level functional group from device which forms the root.</param>
        /// <param name="compareToTopLevelFunctionalGroup">Top level functional group from comparison reference file which is used to compare the data model.</param>
        /// <param name="navigationItemViewModelFactory">Factory to create view models</param>
        /// <param name="navigationMenuItemListBuilder">Navigation menu item list factory for the Navigation tree child item</param>
        /// <param name="menuSourceType">Menu Source type defines the menu source (Guided Start, Application or AdvanceMenuTree) to build menu item list for the Navigation tree item</param>
        /// <param name="logger">Logger for logging messages.</param>
        /// <param name="errorHandler">The common error handling provider.</param>
        /// <param name="messenger">Sends and receives messages.</param>
        /// <param name="deviceProtocol">Protocol used to communicate with</param>
        /// <param name="isExpanded">Flag which tells if view should display expanded or not </param>
        /// <param name="isHighLatency">Flag indicating whether the connection has High latency</param>
        ///<param name="saveCancelServices">DCM Save Cancel handler service for newly added or modified tabs in the DCM</param>
        ///<param name="displayAreaViewModelFactory">Factory to create the node Display area's</param>
        /// <param name="nodeModelHandler"> To handle the stream data </param>
        ///<param name="nodeViewConfigureRootMenuBuilder"> Builder class which builds DCM save cancel view model for the view</param>
        ///<param name="compareRendererBehavior"> Renderer to render the nodes</param>
        /// <param name="comparenavigationMenuItemListBuilder">Navigation menu item list builder.</param>
        /// <param name="help">Help string</param>
        /// <param name="eventAggregator">IEventAggregator for publishing events,but Compare Screen does not have NodeRenderTabWorkspace </param>
        public CompareUidRootNavigationItemViewModel(
            string label,
            string navigationItemPath,
            ITopLevelFunctionalGroup compareFromTopLevelFunctionalGroup,
            ITopLevelFunctionalGroup compareToTopLevelFunctionalGroup,
            ICompareNavigationItemViewModelFactory navigationItemViewModelFactory,
            ICompareNavigationMenuItemListBuilder navigationMenuItemListBuilder,
            MenuSourceType menuSourceType,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            bool isHighLatency,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            ICompareRendererBehavior compareRendererBehavior,
            INavigationMenuItemListBuilder comparenavigationMenuItemListBuilder,
            string help,
            IEventAggregator eventAggregator)
            : base(label, navigationItemPath, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, displayAreaViewModelFactory, compareRendererBehavior, comparenavigationMenuItemListBuilder, help)
        {
            // Both top-level groups must be present, because AddTopLevelFunctionalGroups calls
            // GetUid on each one without a null check.
            if (compareFromTopLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("compareFromTopLevelFunctionalGroup");
            }

            if (compareToTopLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("compareToTopLevelFunctionalGroup");
            }

            this.eventAggregator = eventAggregator;
            Label = label;
            Help = help;
            this.menuSourceType = menuSourceType;
            this.navigationMenuItemListBuilder = navigationMenuItemListBuilder;
            this.navigationItemViewModelFactory = navigationItemViewModelFactory;
            this.isHighLatency = isHighLatency;
            this.menuSourceType = menuSourceType;
            this.deviceProtocol = deviceProtocol;
            IsDataGood = true;

            IsMainMenu = true;
            IsUnimplementedView = false;

            IsExpanded = isExpanded;

            // Starts as not selectable. AddTopLevelFunctionalGroups changes it only once a root
            // node has been read and checked.
            CanBeSelected = false;
            // Each instance gets a new Guid, so the value differs every time the screen is built.
            // This constructor is the only place it is assigned.
            navigationMenuGuid = Guid.NewGuid();
            uidRenderer = compareRendererBehavior;

            // The display area is created before the Uids are loaded, so it starts out showing
            // DeviceMenu.ParameterCompare, not this item's RootMenuType.
            this.CurrentDisplayArea = this.DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(DeviceMenu.ParameterCompare, false, this.deviceProtocol, nodeModelHandler, uidRenderer, this.eventAggregator);

            lock (this.editLockObject)
            {
                this.uidView = nodeModelHandler.DeviceView;
            }

            // This is the last step, so the display area, renderer and view are all set up before
            // IsNodeRenderable runs.
            AddTopLevelFunctionalGroups(compareFromTopLevelFunctionalGroup, compareToTopLevelFunctionalGroup);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareUidRootNavigationItemViewModel"/> class.
        /// This constructor is used for UT code coverage.
        /// </summary>
        /// <param name="label">The label for this menu item which represents the displayed text.</param>
        /// <param name="navigationItemPath">The logical navigation item path for this item.</param>
        /// <param name="navigationItemViewModelFactory">Factory to create view models</param>
        /// <param name="navigationMenuItemListBuilder">Navigation menu item list factory for the Navigation tree child item</param>
        /// <param name="menuSourceType">Menu Source type defines the menu source (Guided Start, Application or AdvanceMenuTree) to build menu item list for the Navigation tree item</param>
        /// <param name="logger">Logger for logging messages.</param>
        /// <param name="errorHandler">The common error handling provider.</param>
        /// <param name="messenger">Sends and receives messages.</param>
        /// <param name="deviceProtocol">Protocol used to communicate with</param>
        /// <param name="compareFromTopLevelFunctionalGroup">Top level functional group from device which forms the root.</param>
        /// <param name="compareToTopLevelFunctionalGroup">Top level functional group from comparison reference file which is used to compare the data model.</param>
        /// <param name="isExpanded">Flag which tells if view should display expanded or not </param>
        ///<param name="saveCancelServices">DCM Save Cancel handler service for newly added or modified tabs in the DCM</param>
        ///<param name="displayAreaViewModelFactory">Factory to create the node Display area's</param>
        /// <param name="nodeModelHandler"> To handle the stream data </param>
        ///<param name="compareRendererBehavior"> Renderer to render the nodes</param>
        /// <param name="comparenavigationMenuItemListBuilder">Navigation menu item list builder.</param>
        /// <param name="help">Help string</param>
        /// <param name="eventAggregator">IEventAggregator for publishing events,but Compare Screen does not have NodeRenderTabWorkspace </param>
        public CompareUidRootNavigationItemViewModel(
            string label,
            string navigationItemPath,
            ITopLevelFunctionalGroup compareFromTopLevelFunctionalGroup,
            ITopLevelFunctionalGroup compareToTopLevelFunctionalGroup,
            ICompareNavigationItemViewModelFactory navigationItemViewModelFactory,
            ICompareNavigationMenuItemListBuilder navigationMenuItemListBuilder,
            MenuSourceType menuSourceType,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            Protocol deviceProtocol,
            bool isExpanded,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            ICompareRendererBehavior compareRendererBehavior,
            INavigationMenuItemListBuilder comparenavigationMenuItemListBuilder,
            string help,
            IEventAggregator eventAggregator)
            : base(label, navigationItemPath, logger, errorHandler, messenger, saveCancelServices, nodeModelHandler, displayAreaViewModelFactory, compareRendererBehavior, comparenavigationMenuItemListBuilder, help)
        {
            // Same null checks as the main constructor, for the same reason.
            if (compareFromTopLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("compareFromTopLevelFunctionalGroup");
            }

            if (compareToTopLevelFunctionalGroup == null)
            {
                throw new ArgumentNullException("compareToTopLevelFunctionalGroup");
            }

            Label = label;
            Help = help;
            this.menuSourceType = menuSourceType;
            this.navigationMenuItemListBuilder = navigationMenuItemListBuilder;
            this.navigationItemViewModelFactory = navigationItemViewModelFactory;
            this.menuSourceType = menuSourceType;
            this.deviceProtocol = deviceProtocol;
            IsDataGood = true;

            IsMainMenu = true;
            IsUnimplementedView = false;

            IsExpanded = isExpanded;

            // This overload never assigns navigationMenuGuid, so NavigationMenuGuid is Guid.Empty
            // for instances built through it. isHighLatency also stays false.
            CanBeSelected = false;
            uidRenderer = compareRendererBehavior;
            this.eventAggregator = eventAggregator;

            // Same display-area setup as the main constructor, done before the Uids are loaded.
            this.CurrentDisplayArea = this.DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(DeviceMenu.ParameterCompare, false, this.deviceProtocol, nodeModelHandler, uidRenderer, this.eventAggregator);

            lock (this.editLockObject)
            {
                this.uidView = nodeModelHandler.DeviceView;
            }

            // Loading the Uids comes last here as well, matching the main constructor.
            AddTopLevelFunctionalGroups(compareFromTopLevelFunctionalGroup, compareToTopLevelFunctionalGroup);
        }

        private void AddTopLevelFunctionalGroups(
            ITopLevelFunctionalGroup compareFromTopLevelFunctionalGroup,
            ITopLevelFunctionalGroup compareToTopLevelFunctionalGroup)
        {
            SingleResult<IUid> uidFromResult;
            SingleResult<IUid> uidToResult;
            ResultList<IUidBase> uidBaseResults;

            try
            {
                // One hold of the data lock covers both sides, so uid, uidBase and uidToCompare
                // are filled together under a single lock.
                lock (this.dataLockObject)
                {
                    uidFromResult = compareFromTopLevelFunctionalGroup.GetUid();

                    //The CCS specification states that GetUid will only return failure when you try to call GetUid on the wrong
                    //top level functional group.  This application is written in compliance with the specification.  The only time
                    //we should expect GetUid to fail is when someone implements the CCS interface incorrectly.
                    if (uidFromResult.Status.IsSuccessful)
                    {
                        this.uid = uidFromResult.Data;

                        if (this.uid != null)
                        {
                            // GetItems is only called when the device Uid is non-null. Otherwise
                            // uidBase stays null, and CanBeSelected keeps the false value set in
                            // the constructor.
                            uidBaseResults = this.uid.GetItems();

                            if (uidBaseResults.Status.IsSuccessful)
                            {
                                //Locking and getting only the top level node

                                this.uidBase = uidBaseResults.ItemsList
                                    .Where(x => x.Status.IsSuccessful)
                                    .Select(x => x.Data)
                                    .FirstOrDefault();

                                //CCSP-32776: Selectability logic is moved to IsNodeRenderable method
                                this.CanBeSelected = IsNodeRenderable(this.uidBase).Result;
                            }
                        }
                    }

                    // The reference side is read even when the device side failed. The two results
                    // are independent of each other.
                    uidToResult = compareToTopLevelFunctionalGroup.GetUid();

                    if (uidToResult.Status.IsSuccessful)
                    {
                        // A failed reference lookup leaves uidToCompare null and is not logged.
                        // Only thrown exceptions reach the catch below.
                        this.uidToCompare = uidToResult.Data;
                    }
                }
            }
            catch (Exception exception)
            {
                // Catching here keeps construction from failing. Any fields not yet assigned stay
                // null, and the tree is built from whatever was loaded.
                LogEntry logEntry = new LogEntry(
                    "An exception occurred while process GetUid for the Uid!",
                    new List<string> { "DeviceScreen" },
                    TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }

        private void UpdateSelectability()
        {
            //If we can't tell what this thing is, then it's not renderable.  It's null.  It will pop an exception if we
            //try to do something with it
            //Lets be cautious about what can and cannot be rendered here.  We cannot just blindly say it can't be rendered
            //because we don't know what it is.  In this case, it will just sit there in a hung state where a user has to wait
            //for an hourglass to finish or an exception to break processing.  Lets give the user exposure.  Lets make the way it's
            //going to handle it crystal clear.

            //If it's null, we can't know what it is.  If we don't know what it is and we are de-rendering it, we risk exceptions
            //and a whole host of other issues.  Three lines of code that has no clue how it should be handled resulting in bugs
            //(exceptions, hanging state) seems worse than getting a real UI item on the screen 100% of the time and then
            //potentially having an exception in the RenderVisitor (which handles exceptions anyway and surfaces them to the
            //screen as Hart exceptions...which we always have anyway).  In fact, we fail much more gracefully here from an
            //end user perspective.

            if (this.uidBase == null)
            {
                // An unknown (null) node is still made selectable and marked unimplemented. The
                // reasoning is in the comment above.
                this.CanBeSelected = true;
                this.IsUnimplementedView = true;
                return;
            }

            if (this.uidBase is IUidMenu || this.uidBase is IUidDialog || this.uidBase is IUidWindow)
            {
                // Menus, dialogs and windows are both made selectable and selected here. Any other
                // non-null node type leaves both flags as they were.
                this.CanBeSelected = true;
                this.IsSelected = true;
                return;
            }
        }

        /// <summary>
        /// This method initializes the External RootNavigation item or child items(i.e. Functional group items) with the data needed to create view model tree
        /// </summary>
        /// <returns>A task status to communicate asynchronous success or failure downstream.</returns>
        public async override Task<Status> InitializeItemsAsync()
        {
            await this.InitializeNavigationMenuListAsync();

            // Always returns null, not a Status, even when the list builds without error. Callers
            // that read the result must allow for null.
            return null;
        }
        /// <summary>
        /// This method initializes the External RootNavigation item or child items(i.e. Functional group items) with the data needed to create view model tree
        /// </summary>
        /// <returns>A task status to communicate asynchronous success or failure downstream.</returns>
        private Task InitializeNavigationMenuListAsync()
        {

            try
            {
                var item = new FastThreadSafeCollection<INavigationItemViewModel>();

                // The list always holds two entries: the device Uid first, then the reference Uid.
                // Either can be null when GetUid failed or threw during construction, and the
                // builder receives them as they are.
                var uids = new List<IUid> { this.uid, this.uidToCompare };

                // Every child is collected before SetChildren runs, so the tree only ever sees a
                // complete list. If the builder throws, the exception is logged and the existing
                // children stay unchanged.
                foreach (INavigationItemViewModel childmenuitem in
                    this.navigationMenuItemListBuilder.GetNavigationItemListFromUidAsync(
                        this.NavigationItemPath, //parent path
                        uids, this.menuSourceType, ErrorHandler,
                        Messenger, SaveCancelServices,
                        this.NodeModelHandler))
                {
                    item.AddItem(childmenuitem);
                }

                SetChildren(item);
            }
            catch (Exception exception)
            {
                DeviceScreensLogEntry.NavigationControlLogEntry navigationControlLogEntry = new DeviceScreensLogEntry.NavigationControlLogEntry("An exception occurred while processing GetNavigationMenuList(...) for " + this.NavigationItemPath + "!", new List<string> { "DeviceScreen" }, TraceEventType.Error);
                navigationControlLogEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(navigationControlLogEntry);
            }
            // The work above runs synchronously. The returned task is already complete and never
            // carries a fault, because exceptions are logged here instead.
            return Task.CompletedTask;
        }

        /// <summary>
        /// This method refreshes the External RootNavigation item or child items(i.e. Functional group items) with the data needed to create view model tree
        /// </summary>
        /// <returns>A task status to communicate asynchronous success or failure downstream.</returns>
        public async override Task RefreshChildrenAsync(List<ISelectedNodeInformation> selectedNodeInformations, IRootNavigationItemViewModel rootNavigationItemViewModel, string previouslySelectedNavigationItem)
        {
            INodeInformation selectedNode;
            // Null or empty input throws ArgumentNullException. A null SelectedNode on either side
            // returns without changing the view, the display area or the children.
            if (selectedNodeInformations == null || selectedNodeInformations.Count < 1)
            {
                throw new ArgumentNullException("selectedNodeInformations");
            }

            // Index 0 is the device side. Its View becomes the new uidView, and its ViewDataSource
            // is what gets stored in the dictionary below.
            selectedNode = selectedNodeInformations[0].SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            var selectedView = selectedNode.View;
            // Only index 0 is checked against Count, so a list with one entry throws here rather
            // than returning quietly. Index 1 is the reference-file side of the comparison.
            if (selectedNodeInformations[1].SelectedNode == null)
            {
                return;
            }

            lock (editLockObject)
            {
                this.uidView = selectedView;
            }

            // A direct cast, so a NodeModelHandler that does not implement
            // ICompareNodeModelHandler throws InvalidCastException before any compared node is
            // updated.
            var compareNodeModelHandler = (ICompareNodeModelHandler)this.NodeModelHandler;
            await compareNodeModelHandler.UpdateNodesToCompareInformationAsync(selectedNodeInformations);

            //Changing Content View with the new GUI

            CurrentDisplayArea = DisplayAreaViewModelFactory.GetCompareNodeDisplayArea(this.RootMenuType, false, this.deviceProtocol, compareNodeModelHandler, uidRenderer, this.eventAggregator);

            //if ReInitializeChildrenAsync is exhibiting poor performance than change the source to GetNavigationMenuList
            await rootNavigationItemViewModel.ReInitializeChildrenAsync();

            // The dictionary entry is written under the edit lock, so it pairs this uidView with
            // the display area built above and not with a half-updated view.
            lock (editLockObject)
            {
                // Updating the NodeModel handler with the Uid information (to update Device, ParameterCompare etc.)
                // Updating the UidViews Dictionary across the navigation root items(and child items) so that we will have one UidView instance behind the scenes for performance
                // As we are updating the dictionary with new values(overriding old values)so the entries for previously selected root will also be overwritten with the new values
                // So for every root item the previous entry will be over written with the new uID's,so if user traverses between the pages we will always have the latest uid's cached on the view
                this.AddNodeViewInfoToDictionary(this.uidView, rootNavigationItemViewModel, this.CurrentDisplayArea, selectedNode.ViewDataSource);
            }

            // The following sechnario arrises when we did "Initialization > Parameter > view > Service Initialization"
            // On initialization>Parameter tab the root node for the app level will be Parameter, this is loaded on the New Controller screen,
            // and onSelect of this the tree and the views will be Updated and stored in dictionary,So once user selects Service Initialization from rundown menu we
            // find the Root node for Service Initialization, now the GetChildrenAsync will find if the node is cached in dictionary initially
            // when user selects Service initialization for the first time, it returns null so the Treenode for root child nodes(i.e. Guided start node, Appmenu  node, SMI node etc.)
            // will be empty and thats why we cache the entire Initialized root item...i.e. TreeNode and its children and its early refresh functionalitie
            //  User really has no knowledge if we are loading faster from the cache or Loading this up for the first time.
            SetChildren(rootNavigationItemViewModel.Children);

            // This runs last, after the children have been replaced, so the earlier selection is
            // looked up among the new child items. ConfigureAwait(false) means any code after this
            // point may resume off the UI thread.
            await this.SetSelectedMenuAsync(previouslySelectedNavigationItem).ConfigureAwait(false);
        }

        protected override MessengerName GetMessengerMemberName()
        {
            // Routes this item's messages through the Layout messenger channel.
            return MessengerName.Layout;
        }

        /// <summary>
        /// Retreives the IUidBase node of type Simple for this Uid
        /// </summary>
        /// <returns>IUidBase node of type Simple for this Uid</returns>
        public IUidBase GetUidNode()
        {
            // Returns null when loading failed or no item succeeded, so callers must handle a null
            // node.
            return this.uidBase;
        }

        /// <summary>
        /// Sends the message to renderer to Refresh the DisplayArea control.
        /// </summary>
        /// <returns></returns>
        protected async override Task SendRefreshRendererAsync()
        {
            // Supporting Old Renderers
            if (this.IsSelected && this.CanBeSelected && this.Messenger != null)
            {
                // Only runs when the item is selected, selectable and has a messenger. The
                // renderer message is sent first and awaited, and then selection listeners are
                // told through the event aggregator.
                await this.Messenger.Send(MessengerName.Renderer, MessageType.RefreshRenderer, this);
                // The event carries RootMenuType, not this item. When eventAggregator is null,
                // this line throws a NullReferenceException after the renderer message has already
                // been sent.
                this.eventAggregator.GetEvent<NavigationSelectionChangedEvent>().Publish(this.RootMenuType);
            }
        }

        /// <summary>
        /// This method refreshes the External RootNavigation item or child items(i.e. Functional group items) with the data needed to create view model tree
        /// </summary>
        /// <returns>A task status to communicate asynchronous success or failure downstream.</returns>
        public async override Task<Status> ReInitializeChildrenAsync()
        {
            await this.InitializeNavigationMenuListAsync();

            // Reports success even when building the list threw, because
            // InitializeNavigationMenuListAsync logs the exception and does not pass it on.
            return Status.CreateSuccessStatus();
        }
    }
}

/*
 * Abstract base view model for the Compare root of the device navigation tree. Both constructors
 * check their dependencies, set the root menu type to Compare, mark the item as a main menu and
 * register it with the messenger. Derived classes supply RefreshChildrenAsync and
 * ReInitializeChildrenAsync, and LoadTreeChildren runs the rebuild before applying a selection
 * path to the children. Node view information is stored once per view browse path in a concurrent
 * dictionary; later calls for the same path update the stored entry. Selection helpers work
 * through Children: one walks down the first branch, the other passes a path to each child.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities;
using Velledex.Utilities.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MessageType = Velledex.DeviceScreens.Common.MessageType;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// Derived types must supply the child refresh and rebuild logic; everything else here is
    /// shared selection, messaging and node-info bookkeeping.
    /// </summary>
    public abstract class CompareRootNavigationItemViewModel : NavigationItemViewModel, ICompareRootNavigationItemViewModel
    {
        #region Constructor

        /// <summary>
        /// Set by both constructors after a null check, so it is never null once construction
        /// finishes.
        /// </summary>
        protected readonly ICompareRendererBehavior CompareRendererBehavior;
        protected IDisplayAreaViewModelFactory DisplayAreaViewModelFactory;
        /// <summary>
        /// Only the constructor that takes a root menu builder assigns this; with the other
        /// constructor it stays null.
        /// </summary>
        protected INodeViewConfigureRootMenuBuilder NodeViewConfigureRootMenuBuilder;
        /// <summary>
        /// Keyed by IView.BrowsePath. Entries are added by AddNodeViewInfoToDictionary, and a
        /// repeated path updates the existing entry instead of replacing it.
        /// </summary>
        protected readonly ConcurrentDictionary<string, INodeViewInformationViewModel> ViewNodeInfoDictionary =
            new ConcurrentDictionary<string, INodeViewInformationViewModel>();

        /// <summary>
        /// Nothing in this class assigns it, and DisplayAreaViewModel returns it as is, so it stays
        /// null until a derived type sets it.
        /// </summary>
        protected IDisplayAreaViewModel CurrentDisplayArea;

        /// <summary>
        /// Parametric Constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="navigationItemPath"></param>
        /// <param name="logger"></param>
        /// <param name="deviceScreenErrorHandler"></param>
        /// <param name="messenger"></param>
        /// <param name="saveCancelServices"></param>
        /// <param name="nodeModelHandler"></param>
        /// <param name="displayAreaViewModelFactory"></param>
        /// <param name="compareRendererBehavior"></param>
        public CompareRootNavigationItemViewModel(string label, 
            string navigationItemPath, 
            ILogger logger, 
            IDeviceScreenErrorHandler deviceScreenErrorHandler, 
            IDeviceMessenger messenger, 
            ISaveCancelServices saveCancelServices, 
            INodeModelHandler nodeModelHandler, 
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuBuilder,
            ICompareRendererBehavior compareRendererBehavior,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            string help)
            : base(label, 
                  navigationItemPath, 
                  logger, 
                  deviceScreenErrorHandler, 
                  messenger, 
                  saveCancelServices, 
                  nodeModelHandler, 
                  navigationMenuItemListBuilder,
                  help)
        {
            //Get the root menu
            RootMenuType = DeviceMenu.Compare;

            //Validity checking.
            if (messenger == null) throw new ArgumentNullException("messenger");

            // These checks run after the base constructor has already been given the same
            // arguments.
            if(displayAreaViewModelFactory == null) throw new ArgumentNullException("displayAreaViewModelFactory");

            if (nodeModelHandler == null) throw new ArgumentNullException("nodeModelHandler");

            if (nodeViewConfigureRootMenuBuilder == null) throw new ArgumentNullException("nodeViewConfigureRootMenuBuilder");

            if (compareRendererBehavior ==  null) throw new ArgumentNullException("compareRendererBehavior");

            //Set relevant fields
            IsMainMenu = true;
            CompareRendererBehavior = compareRendererBehavior;

            //Set the messenger and register it so that this view model can receive messages.
            Messenger = messenger;
            // Registration happens here, before DisplayAreaViewModelFactory and
            // NodeViewConfigureRootMenuBuilder are assigned.
            Messenger.Register(this);

            DisplayAreaViewModelFactory = displayAreaViewModelFactory;

            NodeViewConfigureRootMenuBuilder = nodeViewConfigureRootMenuBuilder;
        }

        /// <summary>
        /// Same as the first constructor except that no root menu builder is taken, so
        /// NodeViewConfigureRootMenuBuilder is left unset.
        /// </summary>
        public CompareRootNavigationItemViewModel(string label,
            string navigationItemPath,
            ILogger logger,
            IDeviceScreenErrorHandler deviceScreenErrorHandler,
            IDeviceMessenger messenger,
            ISaveCancelServices saveCancelServices,
            INodeModelHandler nodeModelHandler,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            ICompareRendererBehavior compareRendererBehavior,
            INavigationMenuItemListBuilder navigationMenuItemListBuilder,
            string help)
            : base(label,
                  navigationItemPath,
                  logger,
                  deviceScreenErrorHandler,
                  messenger,
                  saveCancelServices,
                  nodeModelHandler,
                  navigationMenuItemListBuilder,
                  help)
        {
            //Get the root menu
            RootMenuType = DeviceMenu.Compare;

            //Validity checking.
            if (messenger == null) throw new ArgumentNullException("messenger");

            if (displayAreaViewModelFactory == null) throw new ArgumentNullException("displayAreaViewModelFactory");

            if (nodeModelHandler == null) throw new ArgumentNullException("nodeModelHandler");

            if (compareRendererBehavior == null) throw new ArgumentNullException("compareRendererBehavior");

            //Set relevant fields
            IsMainMenu = true;
            CompareRendererBehavior = compareRendererBehavior;

            //Set the messenger and register it so that this view model can receive messages.
            Messenger = messenger;
            Messenger.Register(this);

            DisplayAreaViewModelFactory = displayAreaViewModelFactory;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the CurrentDisplayArea field directly.
        /// </summary>
        public IDisplayAreaViewModel DisplayAreaViewModel
        {
            get
            {
                return CurrentDisplayArea;
            }
        }

        private DeviceMenu _rootMenuType;
        /// <summary>
        /// Both constructors set this to DeviceMenu.Compare; the protected setter lets derived
        /// types change it.
        /// </summary>
        public DeviceMenu RootMenuType
        {
            get
            {
                return _rootMenuType;
            }
            protected set
            {
                _rootMenuType = value;
            }
        }

        private INodeModelHandlerFactory _nodeModelHandlerFactory;

        /// <summary>
        /// Neither constructor sets this, so it is null until something outside assigns it through
        /// the public setter.
        /// </summary>
        public INodeModelHandlerFactory NodeModelHandlerFactory
        {
            get
            {
                return _nodeModelHandlerFactory; 
            }
            set
            {
                _nodeModelHandlerFactory = value;
            }
        }
        #endregion

        #region Methods & Functions

        /// <summary>
        /// Derived types rebuild their children from the given selected node informations and
        /// navigation path.
        /// </summary>
        public abstract Task RefreshChildrenAsync(List<ISelectedNodeInformation> selectedNodeInformations,
            IRootNavigationItemViewModel rootNavigationItemViewModel, string selectedNavigationItemPath);


        /// <summary>
        /// For a browse path already in the dictionary, the stored entry's navigation items are
        /// refreshed and deviceViewDataSource is ignored. A stored null entry makes the call return
        /// without doing anything. For a new path, a model is built and added. For example, a first
        /// call for path "A" adds a model, and a second call for "A" calls UpdateNavigationItems on
        /// that model. The TryAdd result is ignored, so if the key appears between the check and
        /// the add, the new model is dropped.
        /// </summary>
        protected void AddNodeViewInfoToDictionary(IView deviceView, IRootNavigationItemViewModel rootNavigationItem, IDisplayAreaViewModel displayArea, ViewDataSource deviceViewDataSource)
        {
            //validity checks
            if (deviceView == null) throw new ArgumentNullException("deviceView");

            if (displayArea == null) throw new ArgumentNullException("displayArea");

            if (rootNavigationItem == null) throw new ArgumentNullException("rootNavigationItem");

            //If we already have this node information, just update the navigation items
            if (ViewNodeInfoDictionary.ContainsKey(deviceView.BrowsePath))
            {
                var nodeViewInfoView = ViewNodeInfoDictionary[deviceView.BrowsePath];
                if (nodeViewInfoView == null) return;
                nodeViewInfoView.UpdateNavigationItems(rootNavigationItem, displayArea);
                return;
            }

            //Create the node info
            ViewNodeInfoDictionary?.TryAdd(deviceView.BrowsePath, CreateNodeInformationViewModel(displayArea, rootNavigationItem, deviceViewDataSource));
        }

        /// <summary>
        /// Builds a new NodeViewInformationViewModel on every call, with no caching. The data
        /// source is passed on without a null check.
        /// </summary>
        protected INodeViewInformationViewModel CreateNodeInformationViewModel(IDisplayAreaViewModel displayArea, IRootNavigationItemViewModel rootNavigationItems, ViewDataSource deviceViewDataSource)
        {
            //validity checks
            if (rootNavigationItems == null) throw new ArgumentNullException("rootNavigationItems");

            if (displayArea == null) throw new ArgumentNullException("displayArea");

            //Create the node info
            return new NodeViewInformationViewModel(displayArea, rootNavigationItems, deviceViewDataSource);
        }

        /// <summary>
        /// A non-selectable item expands and hands the work to its first child only, so the search
        /// goes down the first branch of the tree. A selectable item selects itself. For example,
        /// an unselectable root with children X and Y returns X's result, and Y is never tried,
        /// even when X fails. The result is logged before it is returned.
        /// </summary>
        public override bool SelectFirstSelectableMenu()
        {
            bool selectedSuccessfuly = false;
            if (CanBeSelected == false)
            {
                IsExpanded = true;

                if (Children != null && Children.Count > 0)
                    selectedSuccessfuly = Children.First().SelectFirstSelectableMenu();
                else
                {
                    // With no children yet, the items are initialized and the method calls itself
                    // once more. The returned task is not awaited, so the retry sees whatever
                    // Children holds when the call returns; the retry happens only if the list is
                    // no longer empty.
                    InitializeItemsAsync();
                    if (Children != null && Children.Count > 0)
                        selectedSuccessfuly = SelectFirstSelectableMenu();
                }
            }
            else
            {
                IsSelected = true;
                selectedSuccessfuly = true;
            }

            // The child count is read from a ToList snapshot taken after selection and
            // initialization.
            int childCount = Children != null ? Children.ToList().Count() : 0;
            // The entry is tagged with the item path and the "Compare" category.
            Logger.Log(new NavigationControlLogEntry("Navigation Item \"" + NavigationItemPath + "\" do the SelectFirstSelectableMenu()" +
                                                                         $"\nCanBeSelected: {CanBeSelected} " +
                                                                         $"\nIsExpanded: {IsExpanded} " +
                                                                         $"\nChildCount: {childCount}" +
                                                                         $"\nIs NavigationalItem Successfully Selected: {selectedSuccessfuly}",
                new List<string>() { "NavigationalItem : \"" + NavigationItemPath + "\"", "Compare" }, TraceEventType.Information));
            return selectedSuccessfuly;

         }

        /// <summary>
        /// Passes the path to each child in order and stops at the first child that returns false.
        /// For example, with children A, B and C, if B returns false, C is never called and the
        /// method returns false. With no children, the result stays true.
        /// </summary>
        public override async Task<bool> SetSelectedMenuAsync(string navigationItemPath)
        {
            var result = true;

            //Deselect the child node of the tree
            foreach (var child in Children)
            {
                result = await child.SetSelectedMenuAsync(navigationItemPath);
                if (!result)
                    return result;
            }

            return result;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Derived types rebuild the child items and report the outcome as a Status.
        /// </summary>
        public abstract Task<Status> ReInitializeChildrenAsync();

        /// <summary>
        /// Rebuilds the root's tree for the compared nodes and selects the selection's navigation path.
        /// </summary>
        public async Task LoadTreeChildren(ISelectedNodeInformation selectedNodeInformation)
        {
            // The rebuild comes first so that the selection in the next step is applied to the new
            // children. Because of ConfigureAwait(false), the second call may continue off the
            // calling thread's context. A null selection passes a null path.
            await this.ReInitializeChildrenAsync().ConfigureAwait(false);
            await this.SetSelectedMenuAsync(selectedNodeInformation?.NavigationItemPath).ConfigureAwait(false);
        }

        /// <summary>
        /// Gives the name under which the messenger identifies this member.
        /// </summary>
        protected override MessengerName GetMessengerMemberName()
        {
            //Replacement for the MessengerName
            return MessengerName.DeviceItemsContainerViewModel;
        }

        private string _fgBrowsePath;
        /// <summary>
        /// A plain stored value that nothing in this class reads.
        /// </summary>
        public string FgBrowsePath
        {
            get
            {
                return _fgBrowsePath;
            }
            set
            {
                _fgBrowsePath = value;
            }
        }

        #endregion
    }
}

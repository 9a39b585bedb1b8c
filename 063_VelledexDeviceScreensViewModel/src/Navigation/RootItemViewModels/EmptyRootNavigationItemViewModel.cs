using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels
{
    /// <summary>
    /// This class implements a root navigation item that has no children and shows an unimplemented view.
    /// </summary>
    /// <seealso cref="RootNavigationItemViewModel" />
    public class EmptyRootNavigationItemViewModel : RootNavigationItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyRootNavigationItemViewModel"/> class.
        /// This constructor has been provided so that the this object can be instantiated using Reflection in IOC.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="menu">The menu.</param>
        /// <param name="menuSourceType">Type of the menu source.</param>
        /// <param name="navigationMenuItemListBuilder">The navigation menu item list builder.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceScreenErrorHandler">The device screen error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="isExpanded">True if the node is expanded, false if not.</param>
        /// <param name="saveCancelServices">The save/cancel services.</param>
        /// <param name="displayAreaViewModelFactory">The display area view model factory.</param>
        /// <param name="nodeModelHandler">The node model handler.</param>
        /// <param name="nodeViewConfigureRootMenuListBuilder">The node view configure root menu list builder.</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        /// <param name="help">The help.</param>
        public EmptyRootNavigationItemViewModel(string label, string navigationItemPath, LayoutFormat layoutFormat, DeviceMenu menu, MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded, 
            ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory,  INodeModelHandler nodeModelHandler, INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder, IRendererBehavior rendererBehavior, string help)
           : base(label, navigationItemPath, layoutFormat, rendererBehavior, menu, menuSourceType, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, deviceScreenErrorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, nodeViewConfigureRootMenuListBuilder, help)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyRootNavigationItemViewModel" /> class.
        /// This constructor has been provided so that the this object can be instantiated using Reflection in IOC.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="menu">The menu.</param>
        /// <param name="navigationMenuItemListBuilder">The navigation menu item list builder.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceScreenErrorHandler">The device screen error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="isExpanded">True if the node is expanded, false if not.</param>
        /// <param name="saveCancelServices">The save cancel services.</param>
        /// <param name="displayAreaViewModelFactory">The display area view model factory.</param>
        /// <param name="nodeModelHandler">The node model handler.</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        /// <param name="help">The help.</param>
        public EmptyRootNavigationItemViewModel(string label, string navigationItemPath, DeviceMenu menu, INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded,  ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, string help)
           : base(label, navigationItemPath, rendererBehavior, menu, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, deviceScreenErrorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, help)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyRootNavigationItemViewModel"/> class.
        /// This constructor has been provided so that the this object can be instantiated using Reflection in IOC.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="menu">The menu.</param>
        /// <param name="menuSourceType">Type of the menu source.</param>
        /// <param name="navigationMenuItemListBuilder">The navigation menu item list builder.</param>
        /// <param name="navigationItemViewModelFactory">The navigation item view model factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceScreenErrorHandler">The device screen error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="isExpanded">True if the node is expanded, false if not.</param>
        /// <param name="saveCancelServices">The save/cancel services.</param>
        /// <param name="displayAreaViewModelFactory">The display area view model factory.</param>
        /// <param name="nodeModelHandler">The node model handler.</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        /// <param name="help">The help.</param>
        public EmptyRootNavigationItemViewModel(string label, string navigationItemPath, LayoutFormat layoutFormat, DeviceMenu menu, MenuSourceType menuSourceType, INavigationMenuItemListBuilder navigationMenuItemListBuilder, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, bool isExpanded, 
            ISaveCancelServices saveCancelServices, IDisplayAreaViewModelFactory displayAreaViewModelFactory, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, string help)
           : base(label, navigationItemPath, layoutFormat, rendererBehavior, menu, menuSourceType, navigationMenuItemListBuilder, navigationItemViewModelFactory, logger, deviceScreenErrorHandler, messenger, isExpanded, saveCancelServices, displayAreaViewModelFactory, nodeModelHandler, help)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialization does no loading of children; it goes straight to the no-children
        /// selection path and reports a fresh status. The returned task is already complete, so
        /// callers do not wait for the refresh message sent inside the selection handling.
        /// </summary>
        public override Task<Status> InitializeItemsAsync()
        {
            // A new status is returned as is, so initialization of this item is never reported as
            // failed from here.
            var returnStatus = new Status();
            // This call is async void and is not awaited: it runs synchronously up to its first
            // await, so the selection flags are already set when this method returns, but the
            // refresh message and DoneLoading may follow later.
            ProcessSelectionWithoutChildren();
            return Task.FromResult(returnStatus);
        }
       

        /// <summary>
        /// Processes the selection when there are no more children to process.
        /// </summary>
        protected override async void ProcessSelectionWithoutChildren()
        {
            // CanBeSelected is set before IsSelected so the item is selectable at the moment
            // selection is applied.
            CanBeSelected = true;
            IsSelected = true;
            // Marks the display area to show the not-implemented view, since this item has no
            // content of its own.
            IsUnimplementedView = true;

            // The message is sent on a thread-pool thread rather than the caller's thread.
            // ConfigureAwait here is applied to whatever Send returns inside the lambda, not to
            // the outer await, so execution resumes on the captured context when there is one.
            // Because the method is async void, an exception from Send is raised on that context
            // instead of reaching the caller.
            await Task.Run(() => Messenger.Send(MessengerName.MainMenuMessenger, MessageType.RefreshRenderer, this).ConfigureAwait(false));
            // DoneLoading is set only after the refresh message has been sent, so anything
            // watching it sees loading end after the redraw was requested.
            DoneLoading = true;
        }

        /// <summary>
        /// There is no per-node view to load, so any view, including null, counts as already loaded
        /// and no load is triggered for it.
        /// </summary>
        public override bool IsNodeViewLoaded(IView view)
        {
           return true;
        }

        /// <summary>
        /// Does nothing; an empty root has no menu to reinitialize.
        /// </summary>
        /// <param name="selectedNodeInformation">The data structure that contains the selected node to look for.</param>
        /// <param name="configRootnavigationItemViewModel">The configuration root navigation tree root item.</param>
        /// <param name="previouslySelectedNavigationItem">serialized navigation item view model</param>
        public override Task ReinitializeRootMenuAsync(ISelectedNodeInformation selectedNodeInformation, IRootNavigationItemViewModel configRootnavigationItemViewModel,string previouslySelectedNavigationItem)
        {
           return Task.CompletedTask;
        }
        /// <summary>
        /// Does nothing; an empty root has no children to refresh.
        /// </summary>
        public override Task RefreshChildrenAsync(ISelectedNodeInformation selectedNodeInformation, string previouslySelectedNavigationItem)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike the overload taking selected-node information, this overload does act: it asks
        /// the main menu to redraw the display area, again from a thread-pool thread, and finishes
        /// once the send has completed.
        /// </summary>
        public override async  Task RefreshChildrenAsync( IView view, string previouslySelectedNavigationItem)
        {
            await Task.Run(() => Messenger.Send(MessengerName.MainMenuMessenger, MessageType.RefreshRenderer, this).ConfigureAwait(false));

            return;
        }

        /// <summary>
        /// Returns a new status; an empty root has no children to reinitialize.
        /// </summary>
        public override Task<Status> ReInitializeChildrenAsync()
        {
            // A new, unmodified status is returned, so reinitialization never reports a failure
            // for this item.
            return Task.FromResult(new Status());
        }

        #region private methods

        /// <summary>
        /// Does nothing; the refresh message is sent when the selection is processed.
        /// </summary>
        protected override Task SendRefreshRendererAsync()
        {
            // This override leaves out the base refresh, so the redraw is requested only from
            // ProcessSelectionWithoutChildren and from RefreshChildrenAsync(IView, string), and is
            // not sent a second time.
            return Task.CompletedTask;
        }

        #endregion

        #endregion
    }
}

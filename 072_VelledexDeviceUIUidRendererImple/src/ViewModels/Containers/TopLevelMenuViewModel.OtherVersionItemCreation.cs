/*
 * Builds and refreshes the child item view models of a top-level menu, and forwards its
 * notifications as events. The constructor stores its dependencies and builds a layout manager for
 * the UID item. Children are built either from the item itself or from published UID content; each
 * path runs items through the layout manager and then applies SetItemAccess to the results.
 * Publish and leave notifications, parameter changes and action states are handed on to the
 * content update path, the change callback or the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.Resources;
using Velledex.DeviceUI.UidRenderer.Common.ExtensionMethods;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// ViewModel for Top level Menu .
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Common.ViewModels.ItemViewModel" />
    /// <seealso cref="Velledex.CCS.Common.Subscription.Interfaces.IPublishing{Velledex.CCS.Client.Interfaces.Results.PublishContentResult, Velledex.CCS.Client.Interfaces.Results.SubscribeToModelGoneResult}" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Interfaces.IDynamicItem" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Interfaces.IActionStateNotification" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Interfaces.IItemViewModelDataInitialization" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Interfaces.ISubscribable" />
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Interfaces.IItemBehavior" />
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, IDisposable,
        IPublishing<PublishContentResult, SubscribeToModelGoneResult>,
        IDynamicItem, IActionStateNotification, IItemViewModelDataInitialization, ISubscribable, IItemBehavior
    {
        #region Instantiations

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uidItem">uid to display.</param>
        /// <param name="layoutRuleFactory">The layout rule factory.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="hostServices">The host services.</param>
        /// <param name="layoutManagerFactory">The layout manager factory.</param>
        /// <param name="isReadOnly">Read only item</param>
        /// <param name="nodeType">Determines whether it is parameter or command or submenu</param>
        /// <param name="isWriteAsOnePopupAllowed">The is write as one popup allowed.</param>
        /// <param name="parameterChangeNotificationCallback">The parameter change notification callback.</param>
        /// <param name="rendererBehavior">The renderer behavior indicating item behavior</param>
        /// <param name="eventAggregator">The event aggregator service.</param>
        public TopLevelMenuViewModel(IParameterBase uidItem, ILayoutRuleFactory layoutRuleFactory, ILogger logger, IHostServices hostServices,
            ILayoutManagerFactory layoutManagerFactory, bool isReadOnly, ViewDataSource nodeType, bool isWriteAsOnePopupAllowed,
            IParameterValueChangeNotificationCallback parameterChangeNotificationCallback,
            IRendererBehavior rendererBehavior, IEventAggregator eventAggregator)
        {
            this.Value = uidItem;
            this.Value.ValueChanged += this.Value_ValueChanged;
            this.LayoutRuleFactory = layoutRuleFactory;
            this.LayoutManager = layoutManagerFactory.BuildForItem(this.Value, layoutRuleFactory.CreateTraversable());
            // Starts empty; ProcessLayoutResultAsync appends to it and nothing in this part clears
            // it, so each call of CreateItemViewModelFromUidItem adds more entries.
            this.ItemList = new ItemCollection<IItemViewModel>();
            this.Logger = logger;
            this.HostServices = hostServices;
            this.ItemReadOnly = isReadOnly;
            this.ViewModelDataSource = nodeType;
            this.IsWriteAsOnePopupAllowed = isWriteAsOnePopupAllowed;
            this.ParameterChangeNotificationCallback = parameterChangeNotificationCallback;
            this.RendererBehavior = rendererBehavior;
            this.EventAggregator = eventAggregator;
        }

        #endregion

        #region PrivateMethods

        private async Task<ICollection<IItemViewModel>> CreateItemViewModelFromUidItem()
        {
            // The result has IsPropagated and is also passed on as a collection of layout results.
            // If it is not propagated, null is handed on in place of the result.
            var layoutResult = await this.LayoutManager.ProcessItemAsync(this.Value);
            return layoutResult.IsPropagated
                ? await this.ProcessLayoutResultAsync(layoutResult)
                : await this.ProcessLayoutResultAsync(null);
        }

        private async Task<ICollection<IItemViewModel>> ProcessLayoutResultAsync(ICollection<ILayoutServiceResult> layoutResult)
        {
            // Children returned by the layout manager are adjusted for access before being stored,
            // so ItemList and the returned collection hold the same adjusted instances.
            var heirarchy = await this.LayoutManager.ProcessItemsAsync(layoutResult);
            foreach (var itemViewModel in heirarchy.ItemViewModels)
            {
                this.SetItemAccess(itemViewModel);
            }

            this.ItemList.AddRange(heirarchy.ItemViewModels);

            return heirarchy.ItemViewModels;
        }

        /// <summary>
        /// Sets the state of the item's access.
        /// </summary>
        /// <param name="itemViewModel">The item view model.</param>
        protected virtual void SetItemAccess(IItemViewModel itemViewModel)
        {
            // A read-only container overrides every category rule: each child gets
            // SetItemAccess(true), and the category switch below is skipped.
            if (this.ItemReadOnly)
            {
                itemViewModel.SetItemAccess(this.ItemReadOnly);
                return;
            }

            var itemCategory = itemViewModel.ItemCategory;
            // A child with no category keeps whatever access it already had.
            if (itemCategory == null)
            {
                return;
            }

            // In a writable container, a Slot child becomes read-only and IO, DownRangeSensor and
            // Controller children become writable. Any other category is left unchanged; for
            // example, a Controller child under a read-only container is still forced read-only by
            // the check above.
            switch (itemCategory)
            {
                case ItemCategory.Slot:
                    itemViewModel.IsItemReadOnly = true;
                    break;
                case ItemCategory.IO:
                case ItemCategory.DownRangeSensor:
                case ItemCategory.Controller:
                    itemViewModel.IsItemReadOnly = false;
                    break;
                default:
                    break;
            }
        }

        private async Task<ICollection<IItemViewModel>> CreateItemViewModelFromUidContent(IUidContent uidContent)
        {
            // The new, empty hierarchy is stored in the property before the old one is disposed,
            // so the property always points to the replacement once disposal happens.
            if (this.ContainerLayoutHeirarchy != null)
            {
                var layoutHeirarchy = this.ContainerLayoutHeirarchy;

                var llHeirarchyItem = await this.LayoutManager.ProcessItemsAsync(new List<ILayoutItem>());
                this.ContainerLayoutHeirarchy = llHeirarchyItem;
                layoutHeirarchy.Dispose();
            }

            // Records whether a propagated group has been emitted since the last menu-name item.
            // Trace: [A propagated, Name, B propagated] gives A's views, a grouping item, B's
            // views, then the final grouping item; [Name, C unpropagated] gives only C's view,
            // because the flag is still false at the name item.
            bool previousGroupAvailable = false;
            List<IItemViewModel> itemViewModels = new List<IItemViewModel>();
            foreach (var menuItem in uidContent.Menu.MenuItems)
            {
                // Menu-name items produce no view of their own; they only close the preceding
                // group with a grouping item.
                if (menuItem.Item.IsMenuNameItem())
                {
                    if (previousGroupAvailable)
                    {
                        var itemViewModel = await this.LayoutManager.ProcessCommonMenuGroupingItemAsync();
                        itemViewModel.ViewModelDataSource = this.ViewModelDataSource;
                        itemViewModels.Add(itemViewModel);
                    }

                    previousGroupAvailable = false;
                    continue;
                }

                // Each menu item is run through a freshly created traversable on its own, as a
                // one-element list.
                var result =
                    this.LayoutRuleFactory.CreateTraversable().Process(
                        new List<IParameterBase>() { menuItem.Item });
                if (result.Any(r => r.IsPropagated))
                {
                    // Only propagated items set the flag; an unpropagated item neither sets nor
                    // clears it.
                    previousGroupAvailable = true;
                    var heirarchy = await this.LayoutManager.ProcessItemsAsync(result);
                    foreach (var itemViewModel in heirarchy.ItemViewModels)
                    {
                        if (this.ViewModelDataSource == ViewDataSource.None)
                        {
                            this.ViewModelDataSource = itemViewModel.ViewModelDataSource;
                        }
                        else
                        {
                            // Once a data source is set, any child with a different one throws
                            // InvalidOperationException, and the whole content build is abandoned.
                            if (this.ViewModelDataSource != itemViewModel.ViewModelDataSource)
                            {
                                throw new InvalidOperationException("");
                            }
                        }
                    }

                    itemViewModels.AddRange(heirarchy.ItemViewModels);
                }
                else
                {
                    // Unpropagated items are turned into a single view model directly, without
                    // grouping.
                    itemViewModels.Add(await this.LayoutManager.ProcessItemAsync<IItemViewModel>(menuItem.Item));
                }
            }

            // If there is straggler Common Menu Grouping Item, group it
            if (previousGroupAvailable)
            {
                itemViewModels.Add(await this.LayoutManager.ProcessCommonMenuGroupingItemAsync());
            }

            // Access is applied after collection, so grouping items are passed through
            // SetItemAccess too; unlike ProcessLayoutResultAsync, this list is not added to
            // ItemList here.
            foreach (var itemViewModel in itemViewModels)
            {
                this.SetItemAccess(itemViewModel);
            }

            return itemViewModels;
        }

        #endregion

        #region IItemViewModel implementation

        /// <inheritdoc />
        public override async Task<ICollection<IItemViewModel>> CreateItemViewModelAsync()
        {
            // The public creation entry point always uses the UID item, not published content.
            return await this.CreateItemViewModelFromUidItem();
        }

        /// <inheritdoc />
        public override async Task<ICollection<IItemViewModelActivity>> ActivitiesAsync()
        {
            // The single activity receives CreateItemViewModelAsync as a delegate; the method is
            // not invoked here.
            return await Task.FromResult((ICollection<IItemViewModelActivity>)new List<IItemViewModelActivity>()
            {
                new Common.ViewModels.ActivityCreateItemViewModel(this.CreateItemViewModelAsync),
            });
        }

        #endregion

        #region IPublishing implementation
        /// <summary>
        /// Handle UID publish.
        /// </summary>
        /// <param name="publishContentResult">publish result to process</param>
        public async Task HandleUidPublishAsync(PublishContentResult publishContentResult)
        {
            // A publish is treated as new content and goes through the same update path as
            // UpdateItemViewModelFromUidContentSyncAsync.
            await this.UpdateItemViewModelFromUidContentAsync(publishContentResult.UidContent);
        }

        /// <summary>
        /// Handles the UID leaving.
        /// </summary>
        public Task HandleUidLeavingAsync()
        {
            // The leave action runs before the container hierarchy is disposed.
            this.TopLevelMenuLeaveEventAction();

            this.ContainerLayoutHeirarchy.Dispose();
            return Task.CompletedTask;
        }

        #endregion IPublishing

        #region IDynamicItem implementation

        /// <summary>  
        /// Parameter changed handle in top level menu viewmodel
        /// </summary> 
        /// <param name="parameterChangedResult">publish result to process</param>
        public async void ParameterChangedAsync(ParameterChangedActionResult parameterChangedResult)
        {
            // With no callback supplied, parameter change notifications are dropped.
            if(this.ParameterChangeNotificationCallback == null)
            {
                return;
            }

            // The method is async void, so callers cannot await it; the callback's work finishes
            // after ParameterChangedAsync has returned to them.
            await this.ParameterChangeNotificationCallback.HandleParameterChangeNotificationAsync(parameterChangedResult);
        }

        /// <summary>
        /// Update UIDContent and ItemViewModel through main menu viewmodel listening top level menu.
        /// </summary>
        /// <param name="uidContent">Uid Content.</param>
        public async Task UpdateItemViewModelFromUidContentSyncAsync(IUidContent uidContent)
        {
            // Awaits the same update as the publish handler, so callers can await it directly.
            await this.UpdateItemViewModelFromUidContentAsync(uidContent);
        }

        /// <summary>
        /// Fires whenever action is invoked.
        /// </summary>
        /// <param name="actionStateNotification">parameter passed as argument for ParameterChangedAsync.</param>
        public void ActionStateChanged(ActionCallbackInformation actionStateNotification)
        {
            // Only the action state and template are carried into the event; the rest of the
            // callback information is not passed on.
            this.EventAggregator.Publish(new ActionStateNotifierEvent(actionStateNotification.StateNotification.ActionState, actionStateNotification.ActionTemplate));
        }

        #endregion IDynamicItem

        #region Common event publishing

        /// <summary>
        /// This will fire for both the write and read routes. Event will have state notifier.
        /// </summary>
        /// <param name="actionCallbackInformation">callback information object.</param>
        public void ActionStateChangedInitial(ActionCallbackInformation actionCallbackInformation)
        {
            // Unlike ActionStateChanged, the whole callback information object is forwarded, which
            // keeps the state notifier in the event.
            this.EventAggregator.Publish(new ActionStateInitialEvent(actionCallbackInformation));
        }

        /// <summary>
        /// This will fire for write route.
        /// </summary>
        /// <param name="isWriteApproveState">bool to update.</param>
        public void ActionStateChangedEndInitial(bool isWriteApproveState)
        {
            // The flag is passed through unchanged as the event's payload.
            this.EventAggregator.Publish(new ActionStateEndInitialEvent(isWriteApproveState));
        }

        /// <summary>
        /// This event will fire for only once. Either Write route or Read route.
        /// </summary>
        public void FirstInitialTreeCreateSubscription()
        {
            // The event carries no data; subscribers only learn that the first tree creation was
            // signalled.
            this.EventAggregator.Publish(new FirstInitialTreeCreateSubscription());
        }

        /// <summary>
        /// This event will fire for write route.
        /// </summary>
        /// <param name="isEnable">bool value to enable or disable</param>
        public void UpdateDisableInitial(bool isEnable)
        {
            // The enable flag is forwarded as-is; true and false are not interpreted here.
            this.EventAggregator.Publish(new UpdateDisableInitial(isEnable));
        }

        #endregion Common event publishing
    }
}

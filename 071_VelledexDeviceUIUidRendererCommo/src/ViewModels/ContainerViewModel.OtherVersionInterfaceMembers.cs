    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Actions.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Status.StatusCodes;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Common.Exceptions;
    using Velledex.DeviceUI.UidRenderer.Common.Json;
    using Velledex.DeviceUI.UidRenderer.Common.Models;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Resources.AttributeResource;
    using Velledex.Utilities.Common;
    using Action = System.Action;
    using IEventSubscription = Velledex.CCS.Common.Subscription.Interfaces.IEventSubscription;
    using ModelLost = Velledex.CCS.Common.Subscription.Interfaces.ModelLost;

    namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels {
	/// <summary>
	/// Base class for container view models
	/// </summary>
	public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel, IItemViewModel, IDisposable,
		IContainSubWindowCallback, IParameterChangeNotification, IItemViewModelDataInitialization, ISubscribable,
		Velledex.CCS.Common.Subscription.Interfaces.IPublishing<PublishContentResult, SubscribeToModelGoneResult>,
		IDynamicItem, IUipLaunchCallback, IEquatable<ContainerViewModel>, IParameterValueChangeNotificationCallback,
		IItemBehavior {
		/// <summary>
		/// Clears all resources from the view model nested hierarchy.
		/// </summary>
		public override void ClearResources() {
			// The lock makes the clearing of this container and all its children one step with
			// respect to other code that takes resourceLock.
			lock (resourceLock) {
				base.ClearResources();
				ItemList.ForEach(item => item.ClearResources());
			}
		}

		#region IDisposable Members

		/// <summary>
		/// A counterpart to <see cref="ClearResources()"/>.
		/// </summary>
		/// <param name="disposing">True if <see cref="Dispose()"/> instructed the disposal, otherwise false.</param>
		protected override void Dispose(bool disposing) {

			// The base runs first and this level checks disposed afterwards, so the children are
			// disposed only when the base leaves that flag unset.
			base.Dispose(disposing);

			if (!disposed) {
				if (disposing) {
					// Dispose only managed resources. Unmanaged resources are being disposed at the
					// the base.Dispose() level

					_propertyDataGridMonitor?.Dispose();

					// Dispose of entire container hierarchy
					ItemList.ForEach(item => item?.Dispose());
				}
			}
		}

		#endregion

		#region IContainSubWindowCallback Members

		/// <summary>
		/// The callback used by a container to call the renasing client.
		/// </summary>
		/// <remarks>
		/// This method uses the deeper object designated by <paramref name="childPath"/> to retrieve the desired UID,
		/// wraps it in the platform-specific object using the designated composite factory and calls the renasing client.
		/// </remarks>
		/// <param name="rootUid">
		/// The device UID which represents the root of the sub window.
		/// </param>
		/// <param name="childPath">
		/// The coordinates to the device UID which the sub window refers to, in array format.
		/// </param>
		/// <param name="factoryType">
		/// The type of the <see cref="IUidViewModelFactoryComposite"/> derived class that will wrap the device UID
		/// in the platform-specific help object.
		/// </param>
		public virtual IContainerViewModel CallSubWindow(IUidLayout<IUidLayoutContent> rootUid, int[] childPath,
			                                                Type factoryType)
		{
			var currentUid = rootUid;
			var factory    = ViewModelFactoryCompositeCollection[factoryType];

			// Each entry of childPath picks a child by order one level deeper, so { 2, 0 } means
			// child 2 of the root and then child 0 of that child. An empty path opens the sub
			// window on rootUid itself.
			for (var i = 0; i < childPath.Length; i++) {
				var result = currentUid.GetContent();
				// If any level's content is not complete, the walk stops and null is returned
				// before any sub window is requested.
				if (!result.IsComplete()) {
					return null;
				}
				currentUid = ((IUidLayout)result.Item).GetChildFromOrder(childPath[i]);
			}

			// Call the platform-specific renasing client
			async Task<IContainerViewModel> TaskFactory(object parent) {
				return await factory.CreateContainer(parent as IContainerViewModel, currentUid);
			}

			// The task is not awaited, so the container built by the factory arrives later through
			// the callback and is not what this method returns.
			var task = UiItemReceivedCallbackAsync(TaskFactory);
			task.ConfigureAwait(false);

			// A DataGrid target returns a TabViewModelUnSupprotedDataGrid bound to this container
			// and every other type returns null, whatever the factory
			// builds.
			return currentUid.UidType == UidType.DataGrid ? new TabViewModelUnSupprotedDataGrid(this) : null;

		}
		#endregion

		#region IParameterValueChangeNotificationCallback Members

		/// <summary>
		/// Connects the view model data context for the uid change experience.
		/// </summary>
		/// <param name="state">The connection state of the uid.</param>
		/// <param name="notication">
		/// The value of the notification.  
		/// If not connected then the valid notifications are "delete", "publish", or "overwrite".
		/// If connected there is no valid notification.
		/// </param>
		/// <param name="seriousness">Notification seriousness.</param>
		/// <remarks>
		/// This returns true if a modal uid should be launched to manage the experience.
		/// </remarks>
		/// <returns>Boolean if modal should be displayed.</returns>
		public async Task<bool> ConnectionStateChanged(ConnectionStates state, string notication,
		                                               NotificationSeriousness seriousness)
		{

			// Children are asked in list order, and the first one that wants a modal ends the
			// loop; later children then get no notice of the state change.
			foreach (var item in ItemList) {
				if (await item.ConnectionStateChanged(state, notication, seriousness))
					return true;
			}

			return false;

		}


		/// <summary>
		/// Creates all of the publishers in the view model
		/// </summary>
		public async Task SetupPublishers()
		{
			// Only children that implement IParameterValueChangeNotification get publishers, and
			// they are set up one after another.
			foreach (var item in ItemList) {
				if (item is IParameterValueChangeNotification notificationItem) {
					await notificationItem.SetupPublishers();
				}
			}
		}

		#endregion

		#region IItemBehavior

		/// <summary>
		/// Invoked when a UI item view model has pre-requisite processing in the control pane or when
		/// a UI item is hosted in a PopupContraolWindow.
		/// </summary>
		/// <param name="allowedActions">
		/// The AllowedActions for the actions to be displayed in the control pane.
		/// </param>
		/// <param name="helpProvider">
		/// Contains the help information needed to associate help with the actions.
		/// </param>
		/// <returns>
		/// IControlPaneHeaderExt
		/// </returns>
		public override IControlPaneHeaderExt HandleUiItemPreActionProcessing(IList<IUidItemAction> allowedActions,
			                                                                      IActionSourceHelpProvider helpProvider)
		{
			// Every child is called for its side effects, but only the first non-null header is
			// returned; later ones are dropped. With no children or only null results the answer
			// is null.
			IControlPaneHeaderExt result = null;
			foreach (var item in ItemList)
			{
				IControlPaneHeaderExt current =
					item.HandleUiItemPreActionProcessing(allowedActions, helpProvider);
				if (result == null && current != null)
					result = current;
			}

			return result;
		}

		/// <summary>
		/// Invoked when a UI item view model has post-action processing in the control pane or when
		/// a UI item is hosted in a PopupContraolWindow.
		/// </summary>
		/// <param name="allowedActions">
		/// The AllowedActions for the actions to be displayed in the control pane.
		/// </param>
		/// <param name="helpProvider">
		/// Contains the help information needed to associate help with the actions.
		/// </param>
		/// <param name="control">
		/// The control related to this UI uid.
		/// </param>
		/// <param name="isCritical">
		/// Indicator which, when true, indicates deferred processing must be completed before other application processing in the parent window can continue.
		/// </param>
		/// <returns>
		/// Task. The result of the async operation. True if Uid layout has been updated, otherwise, false.
		/// </returns>
		/// <exception cref="Exception">Thrown if post action processing fails.</exception>
		public override async Task<bool> HandleUiItemPostActionProcessingAsync(
			IList<IUidItemAction> allowedActions,
			IActionSourceHelpProvider helpProvider,
			IUidEntityDefinitionViewModel control,
			bool isCritical)
		{
			bool anyUidLayoutUpdated = false;
			var tasks = new List<Task>();
			foreach (var item in ItemList)
			{
				// Each child runs as its own task, so the post-action steps of different items may
				// overlap and finish in any order. Any child returning true makes the whole result
				// true, and false is returned only when every child returned false; an empty list
				// gives false.
				tasks.Add(Task.Factory.StartNew(async () => {
					var itemResult = await item.HandleUiItemPostActionProcessingAsync(allowedActions, helpProvider, control, isCritical);
					if (itemResult)
						anyUidLayoutUpdated = true;
				}).Unwrap());
			}

			// WhenAll waits for every child, so one child that throws does not stop the others
			// from finishing before the exception reaches the caller.
			await Task.WhenAll(tasks);

			return anyUidLayoutUpdated;
		}

		/// <summary>
		/// Invoked when a UI item view model has publisher processing in the control pane or when
		/// a UI item is hosted in a PopupContraolWindow.
		/// </summary>
		/// <param name="allowedActions">Actions possible at the time of query.</param>
		/// <param name="publishManager">The object used to do all communications with the CCS.</param>
		/// <param name="isCritical">
		/// Indicator which, when true, indicates deferred processing must be completed before other application processing in the parent window can continue.
		/// </param>
		/// <returns>Task result, any publisher errors.</returns>
		/// <exception cref="Exception">Thrown if publish fails.</exception>
		public override async Task<IResultStatus> HandleUiItemPublishProcessingAsync(
			IList<IUidItemAction> allowedActions,
			IPublishingService publishManager,
			bool isCritical) {
			// Statuses are merged in list order, starting from the first child's status. An empty
			// container returns null rather than a status.
			IResultStatus result = null;

			// Setup any publishers running in this thread
			foreach (var item in ItemList) {
				var resultStatus = await item.HandleUiItemPublishProcessingAsync(allowedActions, publishManager, isCritical);

				if (result == null) {
					result = resultStatus;
				}
				else {
					result = result.Merge(resultStatus);
				}
			}

			return result;
		}

		#endregion

		#region IDynamicitem

		/// <summary>
		/// Invoked after Load to do any real work.
		/// </summary>
		/// <param name="manager">The instance of the SCC representing the server which has the device.</param>
		/// <param name="provider">
		/// Contains the help information we could need for invoking any methods for a control (for
		/// help).
		/// </param>
		/// <param name="action">The action the user selected.</param>
		/// <param name="pane">The initial control pane that represents this device and the selected action.</param>
		/// <param name="cancelSource">The source for any method that might want to cancel this action.</param>
		/// <returns>Task, nothing.</returns>
		public override async Task FinishWithActionAsync(
			IPublishingService manager,
			IActionSourceHelpProvider provider,
			IUidItemAction action,
			IControlPaneHeaderExt pane,
			CancellationTokenSource cancelSource) {

			// Set the device key
			SetDeviceKeyLocation();

			// Set the actions so each item in the container have access to the action path
			SetActions(action?.ActionPath, action?.ActionFullPath, action?.Actions);

			// Get the uid layout so we can send it to the container view
			var goodContent = await GetMainContentAsync().ConfigureAwait(false);
			// No content means the container cannot be rendered, so the action fails here before
			// any child is touched.
			if (goodContent == null)
				throw new BadPathException("Unable to access the UidLayoutContent into for item: {0}.", IdPath);

			// Render the container into the view
			await LoadUidContent(goodContent).ConfigureAwait(false);

			// An empty container has no children to dedupe or finish.
			if (ItemList.Count <= 0)
				return;

			// Attempt to remove any duplicated items which have the
			// same layout id and origin id.
			ItemList = ItemList.GroupBy(x => new { x.Id, x.OriginId })
				.Select(group => group.First()).ToList();

			// Children are finished one by one in list order, so a child that throws stops the
			// children after it.
			foreach (var item in ItemList.Where(item => item is IDynamicItem))
				await ((IDynamicItem)item).FinishWithActionAsync(manager, provider, action, pane, cancelSource)
					.ConfigureAwait(false);
		}
		#endregion

		#region IUipLaunchCallback Members

		/// <summary>
		/// Method for testing purposes.  This method debug writes the object and calls the
		/// same method on its children.
		/// </summary>
		public override void DebugWrite()
		{
			base.DebugWrite();

			foreach (var item in ItemList) {
				if (item != null) {
					item.DebugWrite();
				}
			}

		}

		/// <summary>
		/// Gets the view model data for the item.  This call will cause
		/// the input event raiser to come around an pull state from all
		/// input change handlers for uid items which implement
		/// <see cref="IParameterChangeNotification" /> and other per-item
		/// view model change interfaces.
		/// </summary>
		/// <returns>Boolean if not cancelled.</returns>
		public override async Task<bool> GetItemViewModelChange()
		{
			// Each child runs on the thread pool, but the loop awaits it before starting the next,
			// so the calls stay in order. A child with a cancel request is not called and ends the
			// loop with false.
			Task<bool> GetItemViewModelAsync(IItemViewModel item) {
				return Task.Run(async () => !item.IsCancelRequest && await item.GetItemViewModelChange());
			}

			foreach (var item in ItemList) {
				if (!await GetItemViewModelAsync(item))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the original view model data for the item.
		/// </summary>
		/// <returns>Boolean if not cancelled.</returns>
		public override async Task<bool> GetOriginalItemViewModelChange()
		{
			// Same rule as above: children are called in order, and the first cancelled or failing
			// child returns false.
			Task<bool> GetItemViewModelAsync(IItemViewModel item) {
				return Task.Run(async () => !item.IsCancelRequest && await item.GetOriginalItemViewModelChange());
			}

			foreach (var item in ItemList) {
				if (!await GetItemViewModelAsync(item))
					return false;
			}

			return true;
		}

		#endregion

		#region ISubscribable

		/// <summary>
		/// Invokes the subscription for parameter change.
		/// </summary>
		/// <param name="context">The context used by the item.</param>
		/// <returns>The task subscribing.</returns>
		public override async Task<IList<string>> InvokeSubscribeAsync(CommandContext context)
		{
			var result = new List<string>();

			// Subscription goes to nested containers and to children that take value-change
			// callbacks. Property grids are left out even when they implement that callback, and
			// the same filter is used for unsubscribing and for lost models.
			foreach (var vm in ItemList.OfType<ISubscribable>()) {
				if (vm is ContainerViewModel || (vm is IParameterValueChangeNotificationCallback &&
				                                 !(vm is PropertyGridViewModel)))
					result.AddRange(await vm.InvokeSubscribeAsync(context));
			}

			return result;

		}

		/// <summary>
		/// Invokes the unsubscription for parameter change.
		/// </summary>
		/// <param name="context">The context used by the item.</param>
		/// <returns>The task object unsubscribing.</returns>
		public override async Task InvokeUnsubscribeAsync(CommandContext context)
		{
			foreach (var vm in ItemList.OfType<ISubscribable>()) {
				if (vm is ContainerViewModel || (vm is IParameterValueChangeNotificationCallback &&
				                                 !(vm is PropertyGridViewModel)))
					await vm.InvokeUnsubscribeAsync(context);
			}
		}

		/// <summary>
		/// Handles the lost model for this item.
		/// </summary>
		/// <param name="lostModel">The lost model.</param>
		/// <param name="modelPath">self path for depth tracking.</param>
		/// <returns>Any status for the fact that the model was removed.</returns>
		public override async Task<StatusCode> HandleLostModel(ModelLost lostModel, string modelPath)
		{
			foreach (var child in ItemList.OfType<ISubscribable>()) {
				// && binds tighter than ||, so this test matches the filter in the subscribe and
				// unsubscribe methods.
				if (child is ContainerViewModel || child is IParameterValueChangeNotificationCallback &&
				    !(child is PropertyGridViewModel)) {
					var status = await child.HandleLostModel(lostModel, modelPath);

					// if this path is greater than the item path then a list will have been removed so remove the child
					if (Path == modelPath && child.Path.StartsWith(modelPath)) {
						await ParentVm.RemoveItem(child);
					}
				}
			}

			// The children's statuses are ignored, so the result is always Good.
			return StatusCodes.Good;
		}
		#endregion

		#region IEquotable<ContainerViewModel>

		/// <summary>
		/// The container view model hierarchy is currently rendered.
		/// </summary>
		public bool IsContainerVmHierarchyRendered => IsRendered
		                                              && ItemList.OfType<ContainerViewModel>().All(vm =>
			                                              vm.IsContainerVmHierarchyRendered);
		 
		#endregion
	}
}

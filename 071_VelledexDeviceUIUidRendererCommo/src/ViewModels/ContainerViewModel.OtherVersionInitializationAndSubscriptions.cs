/*
 * Initializes a container's child item list and starts subscriptions on its children.
 * InitializeAsync checks the item state under _stateLock and calls InitializeItemListAsync only
 * when the container is already Initialized, Started or Subscribed. Otherwise it returns its
 * default success status untouched. InitiateSubscriptionAsync subscribes the container's own
 * subscribable children in parallel, skipping window, dialog and edit-display containers, then
 * marks the container Subscribed. InitiateItemSubscriptionAsync subscribes every subscribable item
 * of a list it is given, with no exclusions, and logs failures instead of rethrowing them.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Actions.Status.ActionStatus;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Async.ResultHandlers;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces.Infos;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Utilities.StateManagement;
using Velledex.DeviceUI.UidRenderer.Common.CommonStates;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.StateData;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels.InfoItemViewModels;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels.ParameterItemViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Ccs = Velledex.CCS.Common.Data;

#endregion

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel, IContainSubWindowCallback,
        IDynamicItem
    {
        #region Initialization
        protected override async Task<Status> InitializeAsync()
        {

            // Returned as is when the state check below rejects initialization.
            var status = new Status(null, StatusType.Success, true);

            var canInitialize = false;
            var isLockTaken = false;
            try
            {
                // The ref flag lets the finally block release the lock only if it was acquired.
                // Only the state read is locked; the awaited work runs after release, because a
                // Monitor cannot be held across an await.
                Monitor.Enter(_stateLock, ref isLockTaken);
                if (State == ItemState.Initialized || State == ItemState.Started || State == ItemState
                        .Subscribed)
                {
                    canInitialize = true;
                }
            }
            finally
            {
                if (isLockTaken)
                {
                    Monitor.Exit(_stateLock);
                }
            }

            if (!canInitialize)
            {
                return status;
            }

            Logger.Log(new RendererLogEntry.ContainerLogEntry($"{GetType().Name}-{Label} :",
                "Initialize Started", TraceEventType.Information));

            // The status now comes entirely from the item list initialization.
            status = await InitializeItemListAsync().ConfigureAwait(false);

            return status;
        }
        #endregion Initialization

        #region ISubscribable

        public override async Task<Status> InitiateSubscriptionAsync()
        {
            try
            {
                var subscriptionList = new List<Task>();

                if (ItemList != null)
                {
                    // ToList takes a snapshot, so the loop is not broken if ItemList changes while
                    // subscriptions start.
                    foreach (var item in ItemList.ToList())
                    {
                        // Window, dialog and edit-display containers are left out of this pass and
                        // are not subscribed here.
                        if (item is ISubscribable subscribable && !(item is IWindowContainerViewModel) &&
                            !(item is IDialogContainerViewModel) && !(item is IEditDisplayContainerViewModel))
                        {
                            subscriptionList.Add(subscribable.InitiateSubscriptionAsync());
                        }
                    }
                }

                // All child subscriptions run concurrently. If any of them throws, the catch below
                // runs and State is not set to Subscribed.
                await Task.WhenAll(subscriptionList).ConfigureAwait(false);

                State = ItemState.Subscribed;
            }
            catch (Exception ex)
            {
                Logger.Log(new RendererLogEntry.ContainerLogEntry($"{GetType().Name}-{Label} :",
                    $"An exception occurred while processing the InitiateItemSubscriptionAsync... Exception: \n{ex}",
                    TraceEventType.Error));
                // A failure still reports StatusType.Success, but with false as the last argument,
                // and the container's state stays as it was.
                return new Status(null, StatusType.Success, false);
            }

            return new Status(null, StatusType.Success, true);
        }

        #region Subscriptions

        protected override async Task InitiateItemSubscriptionAsync(List<IItemViewModel> anItemList = null)
        {
            // With no list, nothing is subscribed and nothing is logged.
            if (anItemList == null)
            {
                return;
            }

            var subscriptionList = new List<Task>();

            try
            {
                // Iterates a copy of the given list, so the caller's list can change during the
                // loop.
                foreach (var item in anItemList.ToList())
                {
                    if (item is ISubscribable subscribable)
                    {
                        subscriptionList.Add(subscribable.InitiateSubscriptionAsync());
                    }
                }

                await Task.WhenAll(subscriptionList);

                Logger.Log(new RendererLogEntry.ContainerLogEntry($"{GetType().Name}-{Label} - NodeId: {NodeId} :",
                        "Subscribing Published ItemList Ended",
                        TraceEventType.Information));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller's await completes normally
                // even when a child subscription failed.
                Logger.Log(new RendererLogEntry.ContainerLogEntry($"{GetType().Name}-{Label} :",
                    $"An exception occurred while processing the InitiateItemSubscrtionAsync... Exception: \n{ex}",
                    TraceEventType.Error));
            }
        }
        #endregion Subscriptions
        #endregion ISubscribable
    }
}

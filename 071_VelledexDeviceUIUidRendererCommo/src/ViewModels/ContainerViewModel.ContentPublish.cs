namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Status.StatusCodes;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceUI.UidRenderer.Common.Events;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel, IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IEquatable<ContainerViewModel>
    {
        #region public member methods

        /// <summary>
        /// Initiates the subscription to content.
        /// </summary>
        /// <returns>
        /// Returns the response of type task asynchronously.
        /// </returns>
        private Task InitiateSubscriptionToContentAsync()
        {
            try
            {
                // The lock serializes concurrent callers, so only one subscription attempt runs at
                // a time. The work is done synchronously and the method returns a completed task,
                // so callers awaiting it gain no concurrency.
                lock (_contentLock)
                {
                    SingleResult<SubscriptionId> result = null;
                    var layout = UidNode as IUidLayout;
                    if (layout is not null && _subscriptionId == null)
                    {
                        if (_pendingPublishContentResultStateChanges != null)
                        {
                            // Pending publishes that were queued for an earlier subscription are
                            // dropped before subscribing again.
                            _pendingPublishContentResultStateChanges.Clear();
                        }

                        Logger.Log(new LogEntry($"[{this.GetType().Name}] Item : {Label} -- Subscribe to Content Started"));
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();

                        result = layout.SubscribeToContent(this, null);
                        stopwatch.Stop();

                        // Measure elapsed time
                        var subscriptionLogEntry = new LogEntry($"[{this.GetType().Name}] Item : {Label} -- Subscribe to Content Ended after {stopwatch.ElapsedMilliseconds}ms");
                        subscriptionLogEntry.ExtendedProperties.Add("SubscriptionStatus", result.Status);
                        Logger.Log(subscriptionLogEntry);

                        Status = result.Status;

                        // Only a successful call stores the subscription id in _subscriptionId. A later call
                        // retries only while _subscriptionId is still null, because the guard above skips the
                        // subscribe once _subscriptionId is set.
                        if (result.Status.IsSuccessful)
                        {
                            _subscriptionId = result.Data;
                            Logger.Log(new LogEntry($"[{this.GetType().Name}] Item : {Label} -- Active Subscription to Content"));

                            var containerType = GetType().Name;
                            var trackingParameters = new List<string>() { $"ContainerLabel:{Label}", $"ContainerTypeName:{containerType}" };
                            // The tracked item carries the label and concrete type name, so the
                            // subscription can be traced back to this container after the
                            // SubscribeEvent is published.
                            var trackedSubItem = new TrackedSubscriptionItem(_subscriptionId, trackingParameters);
                            EventAggregator.GetEvent<SubscribeEvent>().Publish(trackedSubItem);
                        }
                        else
                        {
                            // A DataCannotChange status means the content is static. The
                            // subscription stays inactive, but the item is not put into an error
                            // state.
                            if ((CommonStatus)result.Status.StatusData != CommonStatus.DataCannotChange)
                            {
                                State = ItemState.Uninitialized;
                                SetErrorState(ErrorState.ErrorSubscribing, true);
                            }

                            Logger.Log(new LogEntry($"[{this.GetType().Name}] Item : {Label} -- Inactive Subscription to Content"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(new ContainerLogEntry($"{GetType().Name}-{Label} :", string.Format("An exception occurred while processing the InitiateSubscriptionToContentAsync... Exception: \n{0}", ex), TraceEventType.Error));
            }

            return Task.CompletedTask;
        }


        /// <summary>
        /// Calculates the max width.
        /// </summary>
        protected void CalculateMaxWidth()
        {
            switch (this)
            {
                case IGroupViewModel:
                    // Only group containers get a width cap, and MaxWidth keeps its value for
                    // every other type. Example: XSpanCount 2, ColumnWidthSpan 100 and
                    // MaximumSpanMultiplier 3 give 2 * (100 * 3) = 600. The product is cast to
                    // uint.
                    MaxWidth = (uint)(XSpanCount * (LayoutRule.ColumnWidthSpan * LayoutRule.MaximumSpanMultiplier));
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Notifies the subscription gone.
        /// </summary>
        /// <param name="subGoneResult">The sub gone result.</param>
        public void NotifySubscriptionGone(SubscribeToModelGoneResult subGoneResult)
        {
            var containerLogEntry = new ContainerLogEntry($"\"{GetType().Name}-{Label} - NodeId:{NodeId}\" Container receives NotifySubscriptionGone(...)", new List<string> { "NotifySubscriptionGone" }, TraceEventType.Error);
            containerLogEntry.ExtendedProperties.Add("SubscriptionGoneStatus", subGoneResult?.Status);
            Logger.Log(containerLogEntry);

            if (subGoneResult is not null)
            {
                // When the first inner status of type InformationModelStatus reports
                // SubscribedModelGone, the method returns early. No unsubscribe is published and
                // no error state is set. Any other status, or a null result, falls through to the
                // error handling below.
                var isSubModelGone = subGoneResult.Status.InnerStatuses.Any() && subGoneResult.Status.InnerStatuses.FirstOrDefault(c => c.StatusData is InformationModelStatus) is Status status && (InformationModelStatus)status.StatusData == InformationModelStatus.SubscribedModelGone;

                if (isSubModelGone)
                {
                    return;
                }
            }

            // The current id _subscriptionId is published before Status and State change. If the subscription
            // never succeeded, _subscriptionId is null.
            EventAggregator.GetEvent<UnsubscribeEvent>().Publish(_subscriptionId);
            Status = subGoneResult?.Status;
            State = ItemState.Uninitialized;
            SetErrorState(ErrorState.ErrorSubscribing, true);
        }

        /// <summary>
        /// Publishes the specified publish result.
        /// </summary>
        /// <param name="publishResult">The publish result.</param>
        public void Publish(PublishContentResult publishResult)
        {
            Logger.Log(new LogEntry($"[{this.GetType().Name}] Container : {Label} - NodeId: {NodeId} -- Recieve Publish to Content"));

            // start the workers only if the content has published something
            if (publishResult.Status.IsSuccessful &&
                (publishResult.SubscriptionId == _subscriptionId))
            {
                if (_pendingPublishContentResultStateChanges != null)
                {
                    // The publish is queued even if a worker is already running, so that worker
                    // can pick it up. If _pendingPublishContentResultStateChanges is null, only a worker start is triggered and the data
                    // itself is not queued.
                    _pendingPublishContentResultStateChanges.Push(publishResult);
                }

                var startProcessing = false;
                // Checking and setting IsProcessingContentPublish under _stateLock guarantees that one
                // caller at most starts a worker. Resetting the flag is left to the worker. If the
                // flag is never cleared, no further worker starts.
                lock (_stateLock)
                {
                    if (!IsProcessingContentPublish)
                    {
                        IsProcessingContentPublish = true;
                        startProcessing = IsProcessingContentPublish;
                        Logger.Log(new ContainerLogEntry($"{GetType().Name}-{Label} :", "Process Publish to Content", TraceEventType.Information));
                    }
                }

                if (startProcessing)
                {
                    // LongRunning asks the scheduler for a dedicated thread, so a worker that
                    // keeps processing does not hold a thread-pool thread.
                    Task.Factory.StartNew(() => ProcessContentPublishAsync(), TaskCreationOptions.LongRunning);
                }
            }
            else
            {
                var containerLogEntry = new ContainerLogEntry($"{GetType().Name}-{Label} :", "Disregard Publish to Content", TraceEventType.Information);
                Logger.Log(containerLogEntry);
            }
        }

        /// <summary>
        /// Processes the content publish.
        /// </summary>
        /// <returns>
        /// Returns the response of type task asynchronously.
        /// </returns>
        private async Task ProcessContentPublishAsync()
        {
            // do nothing if we were initialized with a data object
            if (Content is IModelData data)
            {
                return;
            }

            await ProcessContentAsync(ItemList, Content);
        }

        /// <summary>
        /// Processes the content publish.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name= "relationContainer" >The relation container.</param>
        /// <returns>
        /// Returns the response of type task asynchronously.
        /// </returns>
        private async Task ProcessContentAsync(ICollection<IItemViewModel> list, IUidContent relationContainer)
        {
            var containerLogEntry = new ContainerLogEntry($"{GetType().Name}-{Label} :", "Process Publish to Content", TraceEventType.Information);
            Logger.Log(containerLogEntry);

            // The loop works on a copy, so changes to ItemList during the awaits cannot invalidate
            // the enumeration. The null check below can never be false after new.
            List<IItemViewModel> listCopy = new List<IItemViewModel>(list);

            if (listCopy != null)
            {
                await UpdateStateByStateStrategyAsync(listCopy);
            }
        }

        /// <summary>
        /// Updates the state by state straetgy asynchronously.
        /// </summary>
        /// <param name="items">The child view models.</param>
        private async Task UpdateStateByStateStrategyAsync(List<IItemViewModel> items)
        {
            foreach (var childViewModel in items.OfType<ItemViewModel>())
            {
                try
                {
                    switch (childViewModel.StateUpdateStrategy)
                    {
                        case StateUpdateStrategy.OneTime:
                            // OneTime children are processed until the first run that does not
                            // throw. If ProcessItemAsync throws, the flag stays false and the
                            // child is retried on the next publish.
                            if (childViewModel.IsUpdateOneTimeCompleted is false)
                            {
                                await ProcessItemAsync(childViewModel);
                                childViewModel.IsUpdateOneTimeCompleted = true;
                            }
                            else
                            {
                                continue;
                            }

                            break;
                        case StateUpdateStrategy.Relational:
                            await ProcessItemAsync(childViewModel);

                            // Relational children are processed on every publish. The continue
                            // skips the rest of the loop body, just as a break would, because
                            // nothing follows the switch.
                            continue;

                        default:
                            await ProcessItemAsync(childViewModel);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A WarningException is swallowed without changing the child's state and
                    // without logging. Any other exception marks only this child as SystemError,
                    // and the loop then moves on to the remaining children.
                    if (ex is not WarningException)
                    {
                        childViewModel.State = ItemState.Error;
                        childViewModel.Status = new Status(CommonStatus.Exception, StatusType.Error, new Status(ex.Message), false);
                        // The tooltip gets a status string only when an inner status code equals
                        // the exception message. Otherwise null is appended, which leaves the
                        // tooltip text unchanged.
                        childViewModel.Tooltip += childViewModel.Status.InnerStatuses.FirstOrDefault(c => Equals(c.StatusData, ex.Message))?.StatusData;

                        var failureMessage = string.Format("Item {0}: {1} -- NodeId: \"{2}\", \"{3}\", Exception while processing content... Exception: \n{4}", childViewModel.GetType().Name, (childViewModel as IParameterViewModel)?.Label ?? (childViewModel as IContainerViewModel)?.Label, (childViewModel as IParameterViewModel)?.ParameterReferenceId, (childViewModel as IParameterViewModel)?.BrowseName, ex.ToString());
                        var failureLogEntry = new ContainerLogEntry($"{GetType().Name}-{Label} :", failureMessage, TraceEventType.Critical);
                        Logger.Log(failureLogEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the state.
        /// </summary>
        public void RefreshState()
        {
            var containerLogEntry = new ContainerLogEntry($"Refreshing the state of Container \"{Label}\"", new List<string> { "RefreshState()" }, TraceEventType.Information);
            Logger.Log(containerLogEntry);

            if (ItemList == null)
            {
                return;
            }

            // ToList takes a snapshot, so children added or removed while the refresh runs do not
            // break the enumeration. Children that are not IDynamicItem are skipped.
            foreach (var item in ItemList.ToList())
            {
                switch (item)
                {
                    case IDynamicItem dynamicItem:
                        dynamicItem.RefreshState();
                        break;

                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Resets the flags.
        /// </summary>
        public void ResetFlags()
        {
            var containerLogEntry = new ContainerLogEntry($"Resetting flags of Container \"{Label}\"", new List<string> { "ResetFlags()" }, TraceEventType.Information);
            Logger.Log(containerLogEntry);

            if (ItemList == null)
            {
                return;
            }

            // The same snapshot rule applies as in RefreshState. Only IDynamicItem children have
            // their flags reset.
            foreach (var item in ItemList.ToList())
            {
                switch (item)
                {
                    case IDynamicItem dynamicItem:
                        dynamicItem.ResetFlags();
                        break;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Equalses the specified container view model.
        /// </summary>
        /// <param name="containerViewModel">The container view model.</param>
        /// <returns>
        /// Returns a boolean value indicating whether the values are equal.
        /// </returns>
        public bool Equals(ContainerViewModel containerViewModel)
        {
            // Unless ContainerViewModel overloads ==, which is not declared in this file, this
            // compares references. A null argument returns false.
            return this == containerViewModel;
        }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns>
        /// Returns a boolean value indicating whether the values are equal.
        /// </returns>
        public override bool Equals(object other)
        {
            // A non-container object becomes null through the as cast and compares unequal.
            return Equals(other as ContainerViewModel);
        }

        #endregion
    }
}

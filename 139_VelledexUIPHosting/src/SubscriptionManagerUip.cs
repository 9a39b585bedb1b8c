/*
 * Manages data subscriptions for one system and renderer context: a client creates a subscription
 * id with an update rate, adds monitored items to it, and later removes items or deletes the whole
 * subscription. Each subscription id maps to its data-change callback in a concurrent dictionary,
 * and each added item becomes a MonitoredSubscriptionItem held in a shared live list.
 * BeginSubscribe starts one asynchronous subscribe per item and gathers their results in a group
 * table, completing the caller's async result when the last item reports. EndSubscribe then starts
 * monitoring and publishing for the returned items. Unsubscribe runs on its own thread, while
 * create and delete complete before they return.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Fdi.Dtm.Ui;
using Fdi.Frame;

namespace Velledex.UIPHosting
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System;
    using Fdi;
    using Fdi.DeviceAccess;

    /// <summary>
    /// Implements ISubscriptionManager with the Begin/End asynchronous pattern; each Begin method
    /// returns an AsyncResult that the matching End method casts back and ends.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposable", Justification = "The _trace member is not owned.")]
    public class SubscriptionManagerUip : ISubscriptionManager
    {
        private readonly object _lock = new object();
        private readonly ITrace _trace;
        private readonly IActivityManager _activityManager;
        private readonly ISubscriptionActivityManager _subscriptionActivityManager;
        private readonly CallContext _callContext;
        private readonly SubscribeChildrenHandlerLocator _subscribeChildrenHandlerLocator;
        /// <summary>
        /// Subscription id to its callback and update rate. BeginSubscribe needs an id to be
        /// present here, and BeginDeleteSubscription removes it.
        /// </summary>
        private readonly ConcurrentDictionary<SubscriptionId, InboundSubData> _subscriptionBasicInformations = new ConcurrentDictionary<SubscriptionId, InboundSubData>();
        private readonly string _refContentUrl;
        /// <summary>
        /// Every item subscribed and not yet removed, across all subscription ids; each read or
        /// change of the list locks on the list itself.
        /// </summary>
        private readonly List<MonitoredSubscriptionItem> _liveSubscriptions = new List<MonitoredSubscriptionItem>();
        private List<MonitoredSubscriptionItem> _currentSubscriptions;
        /// <summary>
        /// Pending BeginSubscribe calls keyed by group id, each mapping its item ids to their
        /// responses; each access locks on this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<MonitoredItemId, MonitoredItemResponse>> _subscribeResponse = new Dictionary<Guid, Dictionary<MonitoredItemId, MonitoredItemResponse>>();
        private SystemId _systemId;
        private Context _rendererContext;

        private SystemId SystemId
        {
            get { return _systemId; }
            set { _systemId = value; }
        }

        private Context RendererContext
        {
            get { return _rendererContext; }
            set { _rendererContext = value; }
        }

        public SubscriptionManagerUip(SystemId systemId, Context rendererContext, ITrace trace, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, CallContext callContext, SubscribeChildrenHandlerLocator locator)
        {
            SystemId = systemId;
            RendererContext = rendererContext;
            _trace = trace;
            _activityManager = activityManager;
            _subscriptionActivityManager = subscriptionActivityManager;
            _callContext = callContext;
            _subscribeChildrenHandlerLocator = locator;
            // Base path handed to every monitored item; for example, a system id printed as S1
            // with a context printed as C1 gives "Objects/DeviceSet/S1/C1/Edit/".
            _refContentUrl = "Objects/DeviceSet/" + systemId + "/" + rendererContext.ToString() + "/Edit/";
        }

        public IAsyncResult BeginCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback, AsyncCallback callback, object asyncState)
        {
            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", string.Format("BeginCreateSubscription - requestedUpdateRate[{0}]", requestedUpdateRate));
            // The result is completed before this method returns, so a caller's callback runs
            // inside this call.
            AsyncResult<SubscriptionId> result = new AsyncResult<SubscriptionId>(callback, asyncState);

            SubscriptionId subscriptionId = new SubscriptionId(requestedUpdateRate);
            InboundSubData inboundSubData = new InboundSubData(dataChangeCallback, requestedUpdateRate);

            // TryAdd fails only when an equal id is already registered; that case completes with
            // FdiTooManySubscriptionsException, yet the id is still returned as the result value.
            if (_subscriptionBasicInformations.TryAdd(subscriptionId, inboundSubData))
            {
                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", string.Format("BeginCreateSubscription operation failed"));
                result.SetAsCompleted(subscriptionId, null, true);
            }
            else
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DeviceAccess.Subscriptions", string.Format("Subscription ID [{0}] already in the _subscriptionBasicInformations in BeginCreateSubscription", subscriptionId));
                result.SetAsCompleted(subscriptionId, new FdiTooManySubscriptionsException(), true);
            }

            return result;
        }

        public SubscriptionId EndCreateSubscription(IAsyncResult asyncResult)
        {
            SubscriptionId result = ((AsyncResult<SubscriptionId>)asyncResult).EndInvoke();
            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", string.Format("EndCreateSubscription - subscriptionId[{0}]", result.ToFullString()));
            return result;
        }

        public IAsyncResult BeginSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            // An empty item list is rejected by throwing at once rather than by completing the
            // async result.
            if (monitoredItemsToAdd.Count == 0)
            {
                throw new FdiNothingToDoException();
            }

            // Builds one trace entry listing every requested item, with range indexes only for
            // items that carry a range.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("BeginSubscribe - subscriptionId[{0}], returnInnerErrorInfo[{1}]", subscriptionId.ToFullString(), returnInnerErrorInfo));
            foreach (MonitoredItemSpecifier monitoredItemSpecifier in monitoredItemsToAdd)
            {
                sb.AppendLine(monitoredItemSpecifier.Range == null ?
                    string.Format("\tNode[NodePath[{0}], UseOnline[{1}]], ClientHandle[{2}], SamplingInterval[{3}], Attribute[{4}]",
                        monitoredItemSpecifier.Node.NodePath, monitoredItemSpecifier.Node.UseOnline, monitoredItemSpecifier.ClientHandle, monitoredItemSpecifier.SamplingInterval, monitoredItemSpecifier.Attribute) :
                    string.Format("\tNode[NodePath[{0}], UseOnline[{1}]], Range[StartIndex[{2}], EndIndex[{3}], ClientHandle[{4}], SamplingInterval[{5}], Attribute[{6}]",
                        monitoredItemSpecifier.Node.NodePath, monitoredItemSpecifier.Node.UseOnline, monitoredItemSpecifier.Range.StartIndex, monitoredItemSpecifier.Range.EndIndex, monitoredItemSpecifier.ClientHandle, monitoredItemSpecifier.SamplingInterval, monitoredItemSpecifier.Attribute));
            }
            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());

            AsyncResult<FdiList<SubscribeResult>> result = new AsyncResult<FdiList<SubscribeResult>>(callback, asyncState);
            sb = new StringBuilder();
            sb.AppendLine(string.Format("For SubscriptionId [{0}]", subscriptionId.ToFullString()));

            // An unknown subscription id completes the result synchronously with
            // FdiInvalidSubscriptionIdException, and no items or group are created.
            if (!_subscriptionBasicInformations.TryGetValue(subscriptionId, out InboundSubData inboundSubData))
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DeviceAccess.Subscriptions", string.Format("BeginSubscribe - Unable to find the SubscriptionId {0}", subscriptionId.ToFullString()));
                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());
                result.SetAsCompleted(null, new FdiInvalidSubscriptionIdException(), true);
                return result;
            }

            // The group id ties together the per-item callbacks of this one call, so concurrent
            // BeginSubscribe calls never mix their results.
            Guid groupId = Guid.NewGuid();
            Dictionary<MonitoredItemId, MonitoredItemResponse> itemResponses = new Dictionary<MonitoredItemId, MonitoredItemResponse>();
            foreach (MonitoredItemSpecifier monitoredItemSpecifier in monitoredItemsToAdd)
            {
                MonitoredItemId monitoredItemId = new MonitoredItemId();
                // A null SubscribeResult marks the item as still pending; IsGroupResponseAvailable
                // waits until none are null.
                itemResponses.Add(monitoredItemId, new MonitoredItemResponse { MonitoredItemSpecifier = monitoredItemSpecifier, SubscribeResult = null });
                sb.AppendLine(string.Format("\tMonitoredItemId [{0}] - NodePath[{1}]", monitoredItemId.ToFullString(), monitoredItemSpecifier.Node.NodePath));
            }

            // The group is registered before any item subscribe starts, so a callback that fires
            // at once, even on this thread, finds its entry.
            lock (_subscribeResponse)
            {
                _subscribeResponse.Add(groupId, itemResponses);
            }

            foreach (KeyValuePair<MonitoredItemId, MonitoredItemResponse> keyValuePair in itemResponses)
            {
                MonitoredItemId monitoredItemId = keyValuePair.Key;

                MonitoredSubscriptionItem monitoredSubscriptionItem = new MonitoredSubscriptionItem(
                    _activityManager,
                    _subscriptionActivityManager,
                    monitoredItemId,
                    subscriptionId,
                    keyValuePair.Value.MonitoredItemSpecifier,
                    inboundSubData,
                    _refContentUrl,
                    _trace,
                    _callContext,
                    _subscribeChildrenHandlerLocator,
                    SystemId,
                    RendererContext);

                // Items join the live list as soon as they are created, before their subscribe
                // completes; RunInitialPublishAsync and unsubscribe later find them here.
                lock (_liveSubscriptions)
                {
                    _liveSubscriptions.Add(monitoredSubscriptionItem);
                }

                // The state carries the group id and the caller's async result, so the shared
                // callback can route each item's result back to its call.
                GroupSubscribeAsyncResult dataRequestState = new GroupSubscribeAsyncResult
                {
                    GroupId = groupId,
                    MonitoredSubscriptionItem = monitoredSubscriptionItem,
                    AynscResult = result
                };

                monitoredSubscriptionItem.BeginSubscribe(SubscribeCallback, dataRequestState);
            }

            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());
            return result;
        }

        /// <summary>
        /// Runs once per item. It stores the item's result in its group, and the callback that
        /// fills the last pending slot builds the result list, removes the group and completes the
        /// caller. With three items, the first two callbacks leave a null slot and do nothing more;
        /// the third completes with all three results.
        /// </summary>
        private void SubscribeCallback(IAsyncResult asyncResult)
        {
            try
            {
                GroupSubscribeAsyncResult asyncDataRequestState = (GroupSubscribeAsyncResult)asyncResult.AsyncState;
                MonitoredSubscriptionItem monitoredSubscriptionItem = asyncDataRequestState.MonitoredSubscriptionItem;
                Guid groupId = asyncDataRequestState.GroupId;
                MonitoredItemId monitoredItemId = monitoredSubscriptionItem.MonitoredItemId;
                AsyncResult<FdiList<SubscribeResult>> result = asyncDataRequestState.AynscResult;
                // If EndSubscribe returns null, the slot still looks pending, so the group never
                // completes through this path.
                SubscribeResult itemResult = monitoredSubscriptionItem.EndSubscribe(asyncResult);
                AddSubscribeResult(groupId, monitoredItemId, itemResult);
                if (IsGroupResponseAvailable(groupId))
                {
                    FdiList<SubscribeResult> fdiSubscribeResults = new FdiList<SubscribeResult>();
                    lock (_subscribeResponse)
                    {
                        // Results are taken in the group dictionary's enumeration order, not the
                        // order in which callbacks arrived.
                        fdiSubscribeResults.AddRange(_subscribeResponse[groupId].Select(k => k.Value.SubscribeResult));
                        _subscribeResponse.Remove(groupId);
                    }
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(string.Format("Subscription callback"));
                    foreach (SubscribeResult subscribeResult in fdiSubscribeResults)
                    {
                        sb.AppendLine(string.Format("\tSubscribeResult - ResultCode[{0}], MonitoredItemId[{1}]", subscribeResult.ResultCode, subscribeResult.MonitoredItemId.ToFullString()));
                    }
                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());
                    result.SetAsCompleted(fdiSubscribeResults, null, true);
                }
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - SubscribeCallback", "Issue in SubscribeCallback" + ex.Message);
                // On failure the whole group is failed with the exception. It is completed only
                // when this callback is the one that removes the group, so a group that has
                // already finished or failed is not completed twice.
                if (asyncResult != null && asyncResult.AsyncState is GroupSubscribeAsyncResult failedState)
                {
                    bool removed;
                    lock (_subscribeResponse)
                    {
                        removed = _subscribeResponse.Remove(failedState.GroupId);
                    }
                    if (removed)
                    {
                        failedState.AynscResult.SetAsCompleted(null, ex, asyncResult.CompletedSynchronously);
                    }
                }
            }
        }

        private void AddSubscribeResult(Guid key, MonitoredItemId itemId, SubscribeResult subscribeResult)
        {
            lock (_subscribeResponse)
            {
                // Throws if the group has already been removed; the exception is handled by the
                // catch in SubscribeCallback.
                _subscribeResponse[key][itemId].SubscribeResult = subscribeResult;
            }
        }

        private bool IsGroupResponseAvailable(Guid key)
        {
            lock (_subscribeResponse)
            {
                // A missing group means it has already been completed or failed, so it is reported
                // as not ready.
                if (!_subscribeResponse.ContainsKey(key))
                {
                    return false;
                }
                return !_subscribeResponse[key].Select(k => k.Value.SubscribeResult).Any(k => k == null);
            }
        }

        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult)
        {
            FdiList<SubscribeResult> fdiSubscribeResults = ((AsyncResult<FdiList<SubscribeResult>>)asyncResult).EndInvoke();
            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", string.Format("EndSubscribe"));
            // Monitoring starts only after the caller has ended the subscribe, so items whose
            // subscribe was never ended stay in the live list without monitoring.
            RunInitialPublishAsync(fdiSubscribeResults);
            return fdiSubscribeResults;
        }

        /// <summary>
        /// Selects the live items whose MonitoredItemId appears in the returned results, then
        /// starts monitoring and publishing for each one. Exceptions are only traced, so
        /// EndSubscribe still returns its results.
        /// </summary>
        private void RunInitialPublishAsync(FdiList<SubscribeResult> subscribeResults)
        {
            try
            {
                lock (_liveSubscriptions)
                {
                    // The match is by item id alone; the subscription id is not compared.
                    List<MonitoredSubscriptionItem> subscriptionList = _liveSubscriptions.FindAll(subscribeItem => subscribeResults.Any(i => i.MonitoredItemId == subscribeItem.MonitoredItemId));
                    _currentSubscriptions = subscriptionList;
                    foreach (MonitoredSubscriptionItem monitoredSubscriptionItem in subscriptionList)
                    {
                        monitoredSubscriptionItem.StartMonitor();
                        // Called while the live-list lock is held, so unsubscribe and delete wait
                        // until every selected item has been started.
                        monitoredSubscriptionItem.SubscribeChildrenAndPublishAsync(null);
                    }
                }
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - RunInitialPublishAsync", "Issue in RunInitialPublishAsync" + ex.Message);
            }
        }

        public IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, AsyncCallback callback, object asyncState)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("BeginUnsubscribe - subscriptionId[{0}]", subscriptionId.ToFullString()));
                foreach (MonitoredItemId monitoredItemId in monitoredItemIds)
                {
                    sb.AppendLine(string.Format("\tMonitoredItemId[{0}]", monitoredItemId.ToFullString()));
                }
                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());

                // The result is completed later by DoUnsubscribe on the new thread, so the
                // callback runs on that thread and not on the caller's.
                AsyncResult<FdiList<UnsubscribeResult>> result = new AsyncResult<FdiList<UnsubscribeResult>>(callback, asyncState);
                var thread = new Thread(DoUnsubscribe) { Name = "UnsubscribeThread" };
                SetAllSidsToSubscribable();
                // The subscription id, the item ids and the async result go to the thread packed
                // in one Tuple, because ParameterizedThreadStart takes a single object.
                thread.Start(new Tuple<SubscriptionId, FdiList<MonitoredItemId>, AsyncResult<FdiList<UnsubscribeResult>>>(subscriptionId, monitoredItemIds, result));
                return result;
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginUnsubscribe", "Issue in BeginUnsubscribe" + ex.Message);
                return null;
            }
        }

        private void SetAllSidsToSubscribable()
        {
        }

        /// <summary>
        /// Removes each requested item that matches both the subscription id and the item id, then
        /// stops and unsubscribes it. The result list holds one entry per requested id, in request
        /// order.
        /// </summary>
        private void DoUnsubscribe(object state)
        {
            try
            {
                var data = ((Tuple<SubscriptionId, FdiList<MonitoredItemId>, AsyncResult<FdiList<UnsubscribeResult>>>)state);
                var result = new FdiList<UnsubscribeResult>();
                foreach (var itemId in data.Item2)
                {
                    MonitoredSubscriptionItem monitoredSubscriptionItem;

                    lock (_liveSubscriptions)
                    {
                        // Find and RemoveAll run under one lock, so no other thread can add or
                        // remove a match between the lookup and the removal.
                        monitoredSubscriptionItem = _liveSubscriptions.Find((mi) => mi.InboundSubscriptionId == data.Item1 && mi.MonitoredItemId == itemId);
                        _liveSubscriptions.RemoveAll((mi) => mi.InboundSubscriptionId == data.Item1 && mi.MonitoredItemId == itemId);
                    }

                    // An unknown or already removed id adds UnknownMonitoredItemId and the loop
                    // goes on with the other ids instead of failing the batch.
                    if (monitoredSubscriptionItem == null)
                    {
                        _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DeviceAccess.Subscriptions", string.Format("Monitored Item ID [{0}] does not exist.  BeginUnsubscribe", itemId));
                        result.Add(new UnsubscribeResult(StatusCode.UnknownMonitoredItemId));
                        continue;
                    }

                    // Monitoring stops before the unsubscribe, and both run outside the lock, so a
                    // slow device call does not block other list users.
                    monitoredSubscriptionItem.StopMonitor();

                    result.Add(monitoredSubscriptionItem.UnsubscribeAll(_callContext));
                }

                data.Item3.SetAsCompleted(result, null, true);
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - DoUnsubscribe", "Issue in DoUnsubscribe" + ex.Message);
                // The IsCompleted check keeps an exception thrown from within the completion path
                // from completing the result a second time.
                if (state is Tuple<SubscriptionId, FdiList<MonitoredItemId>, AsyncResult<FdiList<UnsubscribeResult>>> failedData && !failedData.Item3.IsCompleted)
                {
                    failedData.Item3.SetAsCompleted(null, ex, false);
                }
            }
        }

        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult)
        {
            return ((AsyncResult<FdiList<UnsubscribeResult>>)asyncResult).EndInvoke();
        }

        public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback, object asyncState)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("BeginDeleteSubscription - subscriptionId[{0}]", subscriptionId.ToFullString()));
                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", sb.ToString());

                AsyncResult<object> result = new AsyncResult<object>(callback, asyncState);

                // A missing id is only traced; the live items with that id are still torn down and
                // the delete still succeeds.
                if (!_subscriptionBasicInformations.TryRemove(subscriptionId, out InboundSubData data))
                {
                    _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting -   DeviceAccess.Subscriptions", string.Format("unable to remove SubscriptionBasicInformation with subscription ID [{0}] in BeginDeleteSubscription", subscriptionId));
                }

                lock (_liveSubscriptions)
                {
                    // Every item of this subscription is unsubscribed while the lock is held; a
                    // failure on one item is traced and the loop goes on to the rest.
                    foreach (MonitoredSubscriptionItem currentSubscription in _liveSubscriptions)
                    {
                        if (currentSubscription.InboundSubscriptionId == subscriptionId)
                        {
                            try
                            {
                                currentSubscription.UnsubscribeAll(_callContext);
                            }
                            catch (Exception itemEx)
                            {
                                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginDeleteSubscription", "Issue in BeginDeleteSubscription" + itemEx.Message);
                            }
                        }
                    }
                    // Items are removed after the loop because changing a List while enumerating
                    // it with foreach throws.
                    _liveSubscriptions.RemoveAll(mi => mi.InboundSubscriptionId == subscriptionId);
                }

                // Delete completes synchronously with true even when some items failed to
                // unsubscribe.
                result.SetAsCompleted(true, null, true);
                return result;
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginDeleteSubscription", "Issue in BeginDeleteSubscription" + ex.Message);
                return null;
            }
        }

        public void EndDeleteSubscription(IAsyncResult asyncResult)
        {
            // Accepts either result type; any other IAsyncResult makes the cast in the null branch
            // throw InvalidCastException.
            AsyncResult<FdiList<SubscribeResult>> r = asyncResult as AsyncResult<FdiList<SubscribeResult>>;

            if (r == null)
            {
                ((AsyncResult<object>)asyncResult).EndInvoke();
            }
            else
            {
                r.EndInvoke();
            }

            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription", "EndDeleteSubscription");
        }

        public bool IsValidSubscriptionId(SubscriptionId subscriptionId)
        {
            // Only the id dictionary is checked, so an id counts as valid from create until
            // delete, whether or not it has items.
            return _subscriptionBasicInformations.ContainsKey(subscriptionId);
        }

        /// <summary>
        /// One slot in a pending subscribe group, pairing the requested item with its result once
        /// the item reports.
        /// </summary>
        private class MonitoredItemResponse
        {
            public MonitoredItemSpecifier MonitoredItemSpecifier { get; set; }

            public SubscribeResult SubscribeResult { get; set; }
        }
    }
}

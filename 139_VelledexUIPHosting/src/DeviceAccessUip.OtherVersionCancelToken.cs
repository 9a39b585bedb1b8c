/*
 * Implements the cancel-token variants of the device access operations as Begin/End pairs built on
 * AsyncResult objects. Each Begin method creates an AsyncResult tied to the caller's cancellation
 * token, passes it to a matching Do method that completes it later, and returns it right away.
 * Each End method casts the handle back and reads the outcome through Get. Browse hands the work
 * to coreRuntime and its OnBrowseCompleted callback. Reads and writes group the requested nodes by
 * item id, query each group once, and complete the result with one merged list. DoBrowse, DoReads
 * and DoWrites check for cancellation only once, before any work starts.
 */
namespace Velledex.UIPHosting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces.Specifiers;
    using Velledex.CCS.Subscription.Interfaces.SubscriptionManager;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces.UipContextAccess;
    using Fdi.DataTypes;
    using Fdi.DeviceAccess;
    using Fdi.DeviceAccess.Types;
    using Fdi.Frame;

    /// <summary>
    /// Hosting implemetation of IDeviceAccess interface
    /// </summary>
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        /// Browse operation for UIP
        /// </summary>
        /// <param name="nodeSpecifier">Specifes the node need to browse</param>
        /// <param name="cancel">Cancel token source</param>
        /// <returns>async browse result</returns>
        public IAsyncResult BeginBrowse(NodeSpecifier nodeSpecifier, CancelTokenSource cancel)
        {
            // The result object exists before any work starts, so the caller always gets a handle
            // back. Its token comes from the caller's CancelTokenSource, so a null cancel argument
            // throws here, before DoBrowse runs.
            var browseResult = new AsyncResult<FdiList<BrowseResult>>(cancel: cancel.CancellationTokenSource.Token);
            // DoBrowse queues its work with Task.Run and returns without waiting, so the result is
            // completed later on another thread.
            DoBrowse(nodeSpecifier, cancel, browseResult);
            return browseResult;
        }

        /// <summary>
        /// End Browse operation for UIP
        /// </summary>
        /// <param name="asyncResult">async result return by BeginBrowse</param>
        /// <returns>Browse list</returns>
        public FdiList<BrowseResult> EndBrowse(IAsyncResult asyncResult)
        {
            // The cast needs the handle returned by BeginBrowse. A handle from another Begin
            // method has a different generic type and throws InvalidCastException. Get yields the
            // value or exception that was set at completion.
            return ((AsyncResult<FdiList<BrowseResult>>)asyncResult).Get();
        }

        /// <summary>
        /// Begin Read opretion for multiple nodes
        /// </summary>
        /// <param name="readSpecifierList">List of objects specifing the values to read</param>
        /// <param name="maxAge">maximum age of value</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async ReadResults</returns>
        public IAsyncResult BeginRead(FdiList<ReadSpecifier> readSpecifierList, uint maxAge, CancelTokenSource cancel)
        {
            var readResult = new AsyncResult<FdiList<ReadResult>>(cancel: cancel.CancellationTokenSource.Token);
            // DoReads is not awaited. As an async method it runs synchronously until its first
            // await that does not finish at once, so the cancellation check and the grouping run
            // on the calling thread before the handle is returned.
            DoReads(readSpecifierList, maxAge, cancel, readResult);
            return readResult;
        }

        /// <summary>
        /// End Read opretion for multiple nodes
        /// </summary>
        /// <param name="asyncResult">async result return by BeginRead</param>
        /// <returns>read results</returns>
        public FdiList<ReadResult> EndRead(IAsyncResult asyncResult)
        {
            // Works like EndBrowse: only a handle from BeginRead has the matching generic type.
            return ((AsyncResult<FdiList<ReadResult>>)asyncResult).Get();
        }

        /// <summary>
        /// Begin Write opretion for multiple nodes
        /// </summary>
        /// <param name="readSpecifierList">List of objects specifing the values to write</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async WriteResult</returns>
        public IAsyncResult BeginWrite(FdiList<WriteSpecifier> readSpecifierList, CancelTokenSource cancel)
        {
            var writeResult = new AsyncResult<FdiList<WriteResult>>(cancel: cancel.CancellationTokenSource.Token);
            // Like DoReads, DoWrites runs on this thread until its first pending await, and its
            // returned Task is not observed here.
            DoWrites(readSpecifierList, cancel, writeResult);
            return writeResult;
        }

        /// <summary>
        /// End Write opretion for multiple nodes
        /// </summary>
        /// <param name="asyncResult">async result return by BeginWrite</param>
        /// <returns>Write results</returns>
        public FdiList<WriteResult> EndWrite(IAsyncResult asyncResult)
        {
            // Only a handle from BeginWrite passes this cast.
            return ((AsyncResult<FdiList<WriteResult>>)asyncResult).Get();
        }

        /// <summary>
        /// Begin subscription for monitored items
        /// </summary>
        /// <param name="subscriptionSettings">subscription settings</param>
        /// <param name="monitoredItems">list of monitored items that subscribed</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async SubscribeMonitoredItemsResult</returns>
        public IAsyncResult BeginSubscribeMonitoredItems(SubscriptionSettings subscriptionSettings, FdiList<MonitoredItemSettings> monitoredItems, CancelTokenSource cancel)
        {
            var subscribeMonitoredItemsResult = new AsyncResult<SubscribeMonitoredItemsResult>(cancel: cancel.CancellationTokenSource.Token);
            // The subscription Begin methods follow the same pattern: the Do method receives the
            // result object, and the handle is returned whether or not it has been completed yet.
            DoSubscribeMonitoredItems(subscriptionSettings, monitoredItems, cancel, subscribeMonitoredItemsResult);
            return subscribeMonitoredItemsResult;
        }

        /// <summary>
        /// End subscription for monitored items
        /// </summary>
        /// <param name="asyncResult">async result return by BeginSubscribeMonitoredItems</param>
        /// <returns>SubscribeMonitoredItemsResult</returns>
        public SubscribeMonitoredItemsResult EndSubscribeMonitoredItems(IAsyncResult asyncResult)
        {
            // The generic type must match the one created in BeginSubscribeMonitoredItems.
            return ((AsyncResult<SubscribeMonitoredItemsResult>)asyncResult).Get();
        }

        /// <summary>
        /// Begin modify subscription settings
        /// </summary>
        /// <param name="subscriptionParameters">subscription parameters</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async ModifySubscriptionSettingsResult</returns>
        public IAsyncResult BeginModifySubscriptionSettings(SubscriptionSettings subscriptionParameters, CancelTokenSource cancel)
        {
            var modifySubscriptionSettingsResult = new AsyncResult<ModifySubscriptionSettingsResult>(cancel: cancel.CancellationTokenSource.Token);
            DoModifySubscriptionSettings(subscriptionParameters, cancel, modifySubscriptionSettingsResult);
            return modifySubscriptionSettingsResult;
        }

        /// <summary>
        /// End modify subscription settings
        /// </summary>
        /// <param name="asyncResult">async result return by BeginModifySubscriptionSettings</param>
        /// <returns>ModifySubscriptionSettingsResult</returns>
        public ModifySubscriptionSettingsResult EndModifySubscriptionSettings(IAsyncResult asyncResult)
        {
            return ((AsyncResult<ModifySubscriptionSettingsResult>)asyncResult).Get();
        }

        /// <summary>
        /// Begin modify monitored items
        /// </summary>
        /// <param name="subscriptionId">Specifies to which subscription the monitored items added to</param>
        /// <param name="monitoredItems">List of monitored items</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async ModifyMonitoredItemsResult</returns>
        public IAsyncResult BeginModifyMonitoredItems(SubscriptionId subscriptionId, FdiList<MonitoredItemSettings> monitoredItems, CancelTokenSource cancel)
        {
            var modifyMonitoredItemsResult = new AsyncResult<ModifyMonitoredItemsResult>(cancel: cancel.CancellationTokenSource.Token);
            DoModifyMonitoredItems(subscriptionId, monitoredItems, cancel, modifyMonitoredItemsResult);
            return modifyMonitoredItemsResult;
        }

        /// <summary>
        /// End modify monitored items
        /// </summary>
        /// <param name="asyncResult">async result return by BeginModifyMonitoredItems</param>
        /// <returns>ModifyMonitoredItemsResult</returns>
        public ModifyMonitoredItemsResult EndModifyMonitoredItems(IAsyncResult asyncResult)
        {
            return ((AsyncResult<ModifyMonitoredItemsResult>)asyncResult).Get();
        }

        /// <summary>
        /// Begin subscription cancel
        /// </summary>
        /// <param name="subscriptionId">subscription ID</param>
        /// <param name="cancel">Cancel Token</param>
        /// <returns>async CancelSubscriptionResult</returns>
        public IAsyncResult BeginCancelSubscription(SubscriptionId subscriptionId, CancelTokenSource cancel)
        {
            var cancelSubscriptionResult = new AsyncResult<CancelSubscriptionResult>(cancel: cancel.CancellationTokenSource.Token);
            DoCancelSubscription(subscriptionId, cancel, cancelSubscriptionResult);
            return cancelSubscriptionResult;
        }
        
        /// <summary>
        /// End subscription cancel
        /// </summary>
        /// <param name="asyncResult">async result return by BeginCancelSubscription</param>
        /// <returns>CancelSubscriptionResult</returns>
        public CancelSubscriptionResult EndCancelSubscription(IAsyncResult asyncResult)
        {
            return ((AsyncResult<CancelSubscriptionResult>)asyncResult).Get();
        }

        /// <summary>
        /// Begin unlock operator object and its children.
        /// </summary>
        /// <param name="lockingTag">Tag identifying the process that locked the object</param>
        /// <param name="cancel">Cancel Object</param>
        /// <returns>async UnlocItemkResult</returns>
        public IAsyncResult BeginUnlock(string lockingTag, CancelTokenSource cancel)
        {
            // The result type is UnlocItemkResult, and EndUnlock must cast to exactly that type.
            var unlockResult = new AsyncResult<UnlocItemkResult>(cancel: cancel.CancellationTokenSource.Token);
            DoUnlock(lockingTag, cancel, unlockResult);

            return unlockResult;
        }

        /// <summary>
        /// End unlock operator object and its children.
        /// </summary>
        /// <param name="asyncResult">async result return by BeginUnlock</param>
        /// <returns>UnlocItemkResult</returns>
        public UnlocItemkResult EndUnlock(IAsyncResult asyncResult)
        {
            return ((AsyncResult<UnlocItemkResult>)asyncResult).Get();
        }

        /// <summary>
        /// Runs the browse on a thread-pool task. It completes asyncResult itself only when the
        /// request is canceled or an exception is thrown. Otherwise it passes asyncResult as the
        /// state object to coreRuntime.BeginBrowse, so OnBrowseCompleted can finish it.
        /// </summary>
        private void DoBrowse(NodeSpecifier nodeSpecifier, CancelTokenSource cancel, AsyncResult<FdiList<BrowseResult>> asyncResult)
        {
            Task.Run(() =>
            {
                try
                {
                    // Cancellation is checked only here. A cancel requested after
                    // coreRuntime.BeginBrowse has been called is not seen by this method.
                    if (cancel.CancellationTokenSource.IsCancellationRequested)
                    {
                        tracer.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DoBrowse", "A - Browse operation was canceled!");
                        // A canceled browse completes with a null value and an
                        // FdiUnexpectedErrorException carrying a cancel message. The third
                        // argument is false here but true in the catch below.
                        asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("operation canceled!"), false);

                        return;
                    }

                    // The root is removed from the path because the BrowseSpecifier below supplies
                    // it separately as coreRuntime.RootNodeId, together with the shared
                    // browseFilter and the connected device system id.
                    var browsePath = MonitoredItemTypeResolver.GetBrowsePathWithNoRoot(nodeSpecifier.NodePath);
                    var browseSpecifier = new BrowseSpecifier(coreRuntime.RootNodeId, browsePath, browseFilter, ConnectedDeviceSystemId);

                    // Completion now moves to OnBrowseCompleted, with asyncResult as its state.
                    // The catch below only covers failures up to and including this call.
                    coreRuntime.BeginBrowse(browseSpecifier, OnBrowseCompleted, asyncResult);
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, not the message, and the caller receives a
                    // generic FdiUnexpectedErrorException.
                    tracer.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DoBrowse", "Issue in Do Browse operation: " + ex.StackTrace);
                    asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(), true);
                }
            });
        }

        /// <summary>
        /// Groups the specifiers by the Id of their node specifier and fetches each group with one
        /// GetReadResults call. It then completes asyncResult with all results, group by group in
        /// request order. Requests whose Id is null produce no result at all.
        /// </summary>
        private async Task DoReads(FdiList<ReadSpecifier> readSpecifierList, uint maxAge, CancelTokenSource cancel, AsyncResult<FdiList<ReadResult>> asyncResult)
        {
            try
            {
                if (cancel.CancellationTokenSource.IsCancellationRequested)
                {
                    tracer.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DoReads", "A - Read operation was canceled!");
                    // Unlike DoBrowse, this cancel path uses the two-argument SetAsCompleted
                    // overload.
                    asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("operation canceled!"));
                    return;
                }                                                

                // Keyed by object, so any Id value can be a key. Equal Ids share one list, kept in
                // request order. Example: specifiers A and B with Id X and C with Id Y give {X:
                // [A, B], Y: [C]} and two GetReadResults calls.
                var readMappedItems = new Dictionary<object, List<ReadSpecifier>>();                
                foreach (var readSpecifier in readSpecifierList)
                {
                    var nodeSpecifier = ((IDeviceModel)this).GetNodeSpecifier(readSpecifier);                    
                    var monitoredItem = nodeSpecifier.Id;
                    // A null key would make the dictionary throw, so such specifiers are skipped
                    // without an entry, and the output can hold fewer results than were requested.
                    if (monitoredItem == null)
                    {
                        continue;
                    }

                    if (!readMappedItems.ContainsKey(monitoredItem))
                    {
                        readMappedItems.Add(monitoredItem, new List<ReadSpecifier>());
                    }

                    readMappedItems[monitoredItem].Add(readSpecifier);
                }

                var fdiReadResults = new FdiList<ReadResult>();

                foreach (var readMappedItem in readMappedItems)
                {
                    var fdiResults = new List<ReadResult>();                    
                                
                    // The key must be a MonitoredItemId. Any other Id type throws here, and the
                    // catch fails the whole read. The token is passed on, so any cancellation
                    // after the check above is left to GetReadResults.
                    List<ReadResult> readResults = await GetReadResults((MonitoredItemId)readMappedItem.Key, readMappedItem.Value, maxAge, cancel.CancellationTokenSource.Token);

                    // A null list drops every request of this group from the output, with no error
                    // entry.
                    if (readResults != null)
                    {
                        foreach (var readItem in readMappedItem.Value)
                        {
                            // Matches on NodePath using ==. If two requests in a group share a
                            // path, both get the same first matching result.
                            var fdiResult = readResults.Where(r => readItem.NodePath == r.RequestedSpecifier.NodePath).FirstOrDefault();

                            if (fdiResult != null)
                            {
                                fdiResults.Add(fdiResult);
                            }
                            else
                            {
                                // A request with no matching result still gets an entry: a null
                                // value with BadInternalError and a default DateTime timestamp.
                                // This way each request in a group with a non-null list yields
                                // exactly one result.
                                var sampledData = new SampledData<DataValue>(null, ResultStatus.BadInternalError, new DateTime());
                                fdiResult = new ReadResult(((IDeviceModel)this).GetNodeSpecifier(readItem), sampledData);
                                fdiResults.Add(fdiResult);
                            }
                        }

                        // Results are collected per group and appended only after every request of
                        // the group has been matched.
                        foreach (var fdiResult in fdiResults)
                        {
                            fdiReadResults.Add(fdiResult);
                        }
                    }
                }

                // An empty request list, or one where every Id is null, completes successfully
                // with an empty list.
                asyncResult.SetAsCompleted(fdiReadResults, null);
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DoReads", "Issue in Do Reads operation: " + ex.StackTrace);
                // Any exception, such as a failed MonitoredItemId cast or a failure inside
                // GetReadResults, discards the results gathered so far and completes with a
                // generic error.
                asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(), true);
            }
        }

        /// <summary>
        /// Mirrors DoReads for writes: it uses the same grouping by Id and one GetWriteResults call
        /// per group. Null Ids and null group results are handled the same way, and it completes
        /// through the same success and failure paths.
        /// </summary>
        private async Task DoWrites(FdiList<WriteSpecifier> writeSpecifierList, CancelTokenSource cancel, AsyncResult<FdiList<WriteResult>> asyncResult)
        {
            try
            {
                if (cancel.CancellationTokenSource.IsCancellationRequested)
                {
                    tracer.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DoWrites", "A - Write operation was canceled!");
                    asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException("operation canceled!"));
                    return;
                }
                                
                var writeMappedItems = new Dictionary<object, List<WriteSpecifier>>();
                foreach (var writeSpecifier in writeSpecifierList)
                {
                    var nodeSpecifier = ((IDeviceModel)this).GetNodeSpecifier(writeSpecifier);
                    var monitoredItem = nodeSpecifier.Id;
                    if (monitoredItem == null)
                    {
                        continue;
                    }

                    if (!writeMappedItems.ContainsKey(monitoredItem))
                    {
                        writeMappedItems.Add(monitoredItem, new List<WriteSpecifier>());
                    }

                    writeMappedItems[monitoredItem].Add(writeSpecifier);
                }

                var fdiWriteResults = new FdiList<WriteResult>();

                foreach (var writeMappedItem in writeMappedItems)
                {
                    var fdiResults = new List<WriteResult>();                    
                                
                    // As in DoReads, the key is cast to MonitoredItemId, so any other Id type ends
                    // in the catch, and the token is passed through.
                    var writeResults = await GetWriteResults((MonitoredItemId)writeMappedItem.Key, writeMappedItem.Value, cancel.CancellationTokenSource.Token);

                    if (writeResults != null)
                    {
                        foreach (var writeItem in writeMappedItem.Value)
                        {
                            // Same NodePath matching as for reads: duplicate paths in one group
                            // share the first match.
                            var fdiResult = writeResults.Where(r => writeItem.NodePath == r.RequestedSpecifier.NodePath).FirstOrDefault();

                            if (fdiResult != null)
                            {
                                fdiResults.Add(fdiResult);
                            }
                            else
                            {
                                // An unmatched request is reported as BadInternalError with its
                                // own NodePath and Node, so the caller can still tell which write
                                // it belongs to.
                                fdiResults.Add(new WriteResult(writeItem.NodePath, writeItem.Node, ResultStatus.BadInternalError));
                            }
                        }

                        foreach (var fdiResult in fdiResults)
                        {
                            fdiWriteResults.Add(fdiResult);
                        }
                    }
                }

                // The list holds one entry per write whose Id was non-null and whose group
                // returned a non-null list.
                asyncResult.SetAsCompleted(fdiWriteResults, null);
            }
            catch (Exception ex)
            {
                tracer.TraceEvent(TraceEventTypes.Error, "UIP Hosting -  DoWrites", "Issue in Do Writes operation: " + ex.StackTrace);
                // Results already collected are dropped, and the caller only sees a generic
                // FdiUnexpectedErrorException.
                asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(), true);
            }
        }
    }
}

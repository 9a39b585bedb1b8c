/*
 * Adapts FDI subscription and direct-access calls onto the CCS subscription manager and activity
 * manager. Each subscription Begin method first checks the subscription id with the subscription
 * manager. An invalid id yields an async result that is already completed with an
 * FdiInvalidSubscriptionIdException, while a valid id forwards the call. BeginSubscribe rewrites
 * parameter-set node paths into device-set paths before forwarding. BeginInitDirectAccess enters
 * direct access synchronously, records success in _directAccessEntered and turns failure status
 * codes into FDI exceptions carried by the returned async result.
 */
using System;
using Fdi;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using SubscriptionId = Fdi.DeviceAccess.SubscriptionId;

namespace Velledex.UIPHosting
{
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        /// Valid requests go to the subscription manager, whose result EndSubscribe later collects.
        /// An exception thrown inside the try is traced, and the method then returns null rather
        /// than an async result.
        /// </summary>
        public IAsyncResult BeginSubscribe(
            SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd,
            bool returnInnerErrorInfo, AsyncCallback callback, object asyncState)
        {
            IAsyncResult asyncResult = null;
            try
            {
                // A rejected id completes immediately with no result and the invalid-id exception,
                // so nothing reaches the subscription manager.
                if (!subscriptionManager.IsValidSubscriptionId(subscriptionId))
                {
                    AsyncResult<FdiList<SubscribeResult>> result = new AsyncResult<FdiList<SubscribeResult>>(callback,
                        asyncState);
                    result.SetAsCompleted(null, new FdiInvalidSubscriptionIdException(), true);
                    asyncResult = result;
                }
                else if (monitoredItemsToAdd.Count == 0)
                {
                    // Reached only for a valid id. An empty list completes with
                    // FdiNothingToDoException, while a null list throws on Count and falls into
                    // the catch.
                    AsyncResult<FdiList<SubscribeResult>> result = new AsyncResult<FdiList<SubscribeResult>>(callback,
                        asyncState);
                    result.SetAsCompleted(null, new FdiNothingToDoException("monitored items list is empty"), true);
                    asyncResult = result;
                }
                else
                {
                    FdiList<MonitoredItemSpecifier> monitoredItemsSpecifier = new FdiList<MonitoredItemSpecifier>();
                    // Reassigned for each parameter-set item, so the value from one item never
                    // carries over to the next.
                    string mode = null;
                    foreach (MonitoredItemSpecifier monitoredItem in monitoredItemsToAdd)
                    {
                        // This is a substring test, so "/ParameterSet" anywhere in the path
                        // triggers the rewrite, not only at its start.
                        if (monitoredItem.Node.NodePath.Contains("/ParameterSet"))
                        {
                            // For example, path "/ParameterSet/Speed" with UseOnline true and
                            // system id S becomes
                            // "/Objects/DeviceSet/S/Online/Edit/ParameterSet/Speed". A null
                            // ConnectedDeviceSystemId concatenates as empty, giving
                            // "/Objects/DeviceSet//Online/...".
                            mode = monitoredItem.Node.UseOnline ? "Online" : "Offline";

                            MonitoredItemSpecifier monitoredItemFdi = new MonitoredItemSpecifier(
                                new NodeSpecifier("/Objects/DeviceSet/" + ConnectedDeviceSystemId?.ToString() + "/" + mode + "/Edit" + monitoredItem.Node.NodePath,
                                    monitoredItem.Node.UseOnline),
                                monitoredItem.Attribute, monitoredItem.Range,
                                monitoredItem.ClientHandle, monitoredItem.SamplingInterval);

                            // Attribute, range, client handle and sampling interval are kept, so
                            // only the node path changes. Items stay in input order.
                            monitoredItemsSpecifier.Add(monitoredItemFdi);
                        }
                        else
                        {
                            // Items outside the parameter set are passed on as the original
                            // specifier objects.
                            monitoredItemsSpecifier.Add(monitoredItem);
                        }
                    }

                    asyncResult = subscriptionManager.BeginSubscribe(subscriptionId, monitoredItemsSpecifier,
                        returnInnerErrorInfo, callback, asyncState);
                }
            }
            catch (Exception)
            {
                // The exception is not passed to the caller; only the trace records it.
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginSubscribe", "Issue in BeginSubscribe");
                asyncResult = null;
            }
            return asyncResult;
        }

        /// <summary>
        /// Whatever async result the caller got from BeginSubscribe is handed straight to the
        /// subscription manager.
        /// </summary>
        public FdiList<SubscribeResult> EndSubscribe(IAsyncResult asyncResult)
        {
            return subscriptionManager.EndSubscribe(asyncResult);
        }

        /// <summary>
        /// Unlike BeginSubscribe, an empty id list is not rejected here and is forwarded unchanged
        /// once the subscription id is valid.
        /// </summary>
        public IAsyncResult BeginUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds,
            AsyncCallback callback, object asyncState)
        {
            IAsyncResult asyncResult = null;
            try
            {
                if (!subscriptionManager.IsValidSubscriptionId(subscriptionId))
                {
                    AsyncResult<FdiList<UnsubscribeResult>> result = new AsyncResult<FdiList<UnsubscribeResult>>(callback,
                        asyncState);
                    result.SetAsCompleted(null, new FdiInvalidSubscriptionIdException(), true);
                    asyncResult = result;
                }
                else
                {
                    asyncResult = subscriptionManager.BeginUnsubscribe(subscriptionId, monitoredItemIds, callback,
                        asyncState);
                }
            }
            catch (Exception)
            {
                // As in BeginSubscribe, a caught exception turns into a null return value.
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginUnsubscibe", "Issue in Begin Unsubscribe");
                asyncResult = null;
            }
            return asyncResult;
        }

        public FdiList<UnsubscribeResult> EndUnsubscribe(IAsyncResult asyncResult)
        {
            return subscriptionManager.EndUnsubscribe(asyncResult);
        }

        /// <summary>
        /// The invalid-id result is typed as a SubscribeResult list, even though
        /// EndDeleteSubscription returns nothing.
        /// </summary>
        public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, AsyncCallback callback,
            object asyncState)
        {
            IAsyncResult asyncResult = null;
            try
            {
                if (!subscriptionManager.IsValidSubscriptionId(subscriptionId))
                {
                    AsyncResult<FdiList<SubscribeResult>> result = new AsyncResult<FdiList<SubscribeResult>>(callback,
                        asyncState);
                    result.SetAsCompleted(null, new FdiInvalidSubscriptionIdException(), true);
                    asyncResult = result;
                }
                else
                {
                    asyncResult = subscriptionManager.BeginDeleteSubscription(subscriptionId, callback, asyncState);
                }
            }
            catch (Exception)
            {
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginDeleteSubscription",
                    "Issue in BeginDeleteSubscription");
                asyncResult = null;
            }
            return asyncResult;
        }

        public void EndDeleteSubscription(IAsyncResult asyncResult)
        {
            subscriptionManager.EndDeleteSubscription(asyncResult);
        }

        /// <summary>
        /// Blocks until the activity manager answers, because it calls End immediately after Begin
        /// with a no-op callback. When no exception occurs and a result exists, the returned async
        /// result is already completed.
        /// </summary>
        public IAsyncResult BeginInitDirectAccess(string context, AsyncCallback callback, object asyncState)
        {
            // The path to enter is the device-set node of the connected device, for example
            // "/Objects/DeviceSet/S" for system id S.
            string attributeId = "/Objects/DeviceSet/" + ConnectedDeviceSystemId?.ToString();
            trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - DeviceAccess",
                $"BeginInitDirectAccess - context[{context}]");

            AsyncResult<bool> asyncResult = new AsyncResult<bool>(callback, asyncState);
            Velledex.CCS.InformationModel.Interfaces.Results.DirectAccessResult ccsDirectAccessResult = null;
            FdiException fdiException = null;
            try
            {
                IAsyncResult ccsAsyncResult = activityManager.BeginEnterDirectAccess(
                    new DirectAccessSpecifier(activityManager.RootNodeId, attributeId, callContext,
                        ConnectedDeviceSystemId), _ => { }, null);
                ccsDirectAccessResult = activityManager.EndEnterDirectAccess(ccsAsyncResult);

                if (!ReferenceEquals(ccsDirectAccessResult, null) && ccsDirectAccessResult.Status.IsSuccessful)
                {
                    // The flag is set only on success and is never cleared in this method.
                    _directAccessEntered = true;
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginInitDirectAccess",
                    "Issue in BeginInitDirectAccess: " + ex.StackTrace);
                // The method then carries on. When the exception left ccsDirectAccessResult null,
                // the null check below returns before a second completion happens.
                asyncResult.SetAsCompleted(false, new FdiUnexpectedErrorException(), true);
            }

            // Reached after the exception path above, or when the activity manager itself returns
            // null. The async result is returned as it stands at this point.
            if (ReferenceEquals(ccsDirectAccessResult, null))
            {
                trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginInitDirectAccess",
                    "BeginInitDirectAccess failed due to null result from CCS");
                return asyncResult;
            }

            if (ccsDirectAccessResult.Status.IsSuccessful)
            {
                trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - BeginInitDirectAccess",
                    "Successful BeginInitDirectAccess operation");
            }
            else
            {
                // StatusData is cast to InformationModelStatus so that the switch can pick the FDI
                // exception.
                InformationModelStatus status = (InformationModelStatus)ccsDirectAccessResult.Status.StatusData;
                trace.TraceEvent(TraceEventTypes.Verbose, "UIP Hosting - BeginInitDirectAccess",
                    "Unsuccessful BeginInitDirectAccess operation. Status : " + status.ToString());

                // Status codes not listed below end as a generic device error, as an exit does.
                switch (status)
                {
                    // An activity in progress and a locked device both map to
                    // FdiLockRequiredException.
                    case InformationModelStatus.DeviceActivityInProgress:
                        fdiException = new FdiLockRequiredException();
                        break;

                    // A device already in direct access is reported as FdiAlreadyLockedException,
                    // not as a state error.
                    case InformationModelStatus.DeviceInDirectAccess:
                        fdiException = new FdiAlreadyLockedException();
                        break;

                    case InformationModelStatus.DeviceLocked:
                        fdiException = new FdiLockRequiredException();
                        break;

                    case InformationModelStatus.ExpandFailure:
                        fdiException = new FdiNotSupportedException();
                        break;

                    case InformationModelStatus.NotInDirectAccess:
                        fdiException = new FdiInvalidStateException();
                        break;

                    default:
                        fdiException = new FdiException();
                        break;
                }
            }

            // On success fdiException stays null and the result is true. On failure the result is
            // false, together with the mapped exception.
            asyncResult.SetAsCompleted(ccsDirectAccessResult.Status.IsSuccessful, fdiException, true);
            return asyncResult;
        }

        /// <summary>
        /// The cast succeeds only for the AsyncResult&lt;bool&gt; that BeginInitDirectAccess
        /// returns. Any other IAsyncResult throws InvalidCastException.
        /// </summary>
        public void EndInitDirectAccess(IAsyncResult asyncResult)
        {
            ((AsyncResult<bool>)asyncResult).EndInvoke();
        }
    }
}

/*
 * Bridges one FDI DeviceAccess monitored item onto subscriptions in the CCS information model and
 * pushes value changes back to the inbound DeviceAccess subscription. BeginSubscribe resolves a
 * children handler and either invents a local main subscription id or asks the CCS subscription
 * activity manager for one, finishing in SubscribeCallback. Later, CCS calls Publish, which starts
 * at most one background pass at a time; the pass fetches a value through the handler, compares it
 * with the last published value, sends changed values through the inbound callback and restarts a
 * timer that resends them at the update rate. StartMonitor must be called before any pass runs,
 * and StopMonitor or UnsubscribeAll stop the timer. The main and child CCS subscription ids are
 * shared between these threads under a lock on the child id list.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Fdi.Frame;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.CCS.InformationModel.BrowseFiltering;
using AttributeType = Fdi.DeviceAccess.AttributeType;
using Context = Fdi.Dtm.Ui.Context;
using DataValue = Fdi.DataTypes.DataValue;
using ReadResult = Velledex.CCS.InformationModel.Interfaces.Results.ReadResult;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using StatusCode = Fdi.DeviceAccess.StatusCode;
using SubscribeResult = Fdi.DeviceAccess.SubscribeResult;
using SubscribeSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.SubscribeSpecifier;
using SubscriptionId = Velledex.CCS.Common.Subscription.Interfaces.SubscriptionId;
using UnsubscribeResult = Fdi.DeviceAccess.UnsubscribeResult;
using UnsubscribeSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.UnsubscribeSpecifier;

namespace Velledex.UIPHosting
{
    /// <summary>
    ///     Monitoring class that will subscribe to a CCS node attribute and publish its changes to a DeviceAccess subscription.
    /// </summary>
    public class MonitoredSubscriptionItem : IPublishing<PublishResult, SubscriptionGoneResult>
    {
        /// <summary>
        /// Set at construction and used for every CCS subscription id, read and unsubscribe request
        /// this item creates.
        /// </summary>
        private SystemId _systemId;
        private Context _viewContext;
        /// <summary>
        /// Gate for publishing: false from construction until StartMonitor, and again after
        /// StopMonitor; while false, no background pass starts and no change is sent.
        /// </summary>
        private bool _shouldWatchNode;
        private readonly string _browsePathPrefix;
        /// <summary>
        /// Main CCS subscription id, either returned by CCS or created locally; writes happen under
        /// the lock on _ccsMainSubscriptionIds, and NotifySubscriptionGone sets it to null.
        /// </summary>
        private SubscriptionId _mainCcsSubscriptionId;
        /// <summary>
        /// Guards _isInProgress and _isRepublishRequested so that only one publish pass runs at a
        /// time.
        /// </summary>
        private readonly object _publishingResultLockObj = new object();
        /// <summary>
        /// Guards _fastMonitoringResultsForNotification between the publish pass and the timer
        /// thread that resends it.
        /// </summary>
        private readonly object _fastMonitoringResultsListLockObj = new object();
        private readonly ITrace _trace;
        /// <summary>
        /// Backing delegate for PublishCompleted, changed only through the compare-exchange loops
        /// in the event accessors.
        /// </summary>
        private EventHandler<PublishEventArgs> publishCompleted;
        /// <summary>
        /// Last notification list sent to the inbound callback; the timer resends this same list on
        /// each tick until it is cleared or replaced.
        /// </summary>
        private FdiList<ChangeNotificationData> _fastMonitoringResultsForNotification = new FdiList<ChangeNotificationData>();
        /// <summary>
        /// Child CCS subscription ids from the last SubscribeChildren call; the list object also
        /// serves as the lock for _mainCcsSubscriptionId.
        /// </summary>
        private readonly List<SubscriptionId> _ccsMainSubscriptionIds;
        /// <summary>
        /// Created anew by each StartMonitoringPublishLoop call; null until the first changed value
        /// is published.
        /// </summary>
        private System.Timers.Timer _monitoringPublishLoopTimer;
        /// <summary>
        /// Ids that were created locally or flagged by the handler rather than made by CCS;
        /// UnsubscribeAll(CallContext) marks their results with ConstantPublishingServiceStatus and
        /// drops them.
        /// </summary>
        private readonly List<SubscriptionId> _exactlyPublishedSubscriptionIds;
        /// <summary>
        /// True while a SubscribeChildrenAndPublish pass is running; a new pass is refused until
        /// the finally block resets it.
        /// </summary>
        private bool _isInProgress;
        /// <summary>
        /// Records a Publish call that arrived while a pass was running or monitoring was off, so
        /// the running pass starts one more pass when it ends.
        /// </summary>
        private bool _isRepublishRequested;
        /// <summary>
        /// Last value given to IsDataValueDifferent, together with _previousPublishedQualifier
        /// below; both are null or default until the first pass.
        /// </summary>
        private DataValue _previousPublishedValue;
        private StatusCode _previousPublishedQualifier;

        /// <summary>
        ///     Gets the DevAccessSubscriptionSpecifier
        /// </summary>
        public readonly MonitoredItemId MonitoredItemId;

        /// <summary>
        ///     Gets the inbound (DevAccessSubscriptionSpecifier) subscription identifier.
        /// </summary>
        public readonly Fdi.DeviceAccess.SubscriptionId InboundSubscriptionId;

        /// <summary>
        ///     Gets the monitored item specifier.
        /// </summary>
        public readonly MonitoredItemSpecifier MonitoredItemSpecifier;

        /// <summary>
        ///     Gets the subscription specifier that originally created the subscription.
        /// </summary>
        private readonly InboundSubData _inboundSubData;

        /// <summary>
        ///     Gets the activity manager.
        /// </summary>
        public readonly IActivityManager ActivityManager;

        /// <summary>
        ///     Gets the subscription activity manager.
        /// </summary>
        public readonly ISubscriptionActivityManager SubscriptionActivityManager;

        /// <summary>
        ///     Gets the call context.
        /// </summary>
        public readonly CallContext CallContext;

        /// <summary>
        ///     Gets the subscribe children handler locator.
        /// </summary>
        private readonly SubscribeChildrenHandlerLocator _subscribeChildrenHandlerLocator;

        /// <summary>
        ///     Gets or sets the subscribe children handler.
        /// </summary>
        private ISubscribeChildrenHandler _subscribeChildrenHandler;

        public SystemId SystemId
        {
            get { return _systemId; }
            set { _systemId = value; }
        }

        /// <summary>
        ///     Gets or sets the view context.
        /// </summary>
        private Context ViewContext
        {
            get { return _viewContext; }
            set { _viewContext = value; }
        }

        /// <summary>
        ///     Occurs when publish is completed.
        /// </summary>
        public event EventHandler<PublishEventArgs> PublishCompleted
        {
            // Adds the handler without a lock: combine onto a snapshot, then swap it in only if
            // the field still holds that snapshot, and retry if another thread changed it
            // meanwhile.
            add
            {
                EventHandler<PublishEventArgs> check;
                EventHandler<PublishEventArgs> wanted;
                do
                {
                    check = publishCompleted;
                    wanted = (EventHandler<PublishEventArgs>)Delegate.Combine(check, value);
                } while (System.Threading.Interlocked.CompareExchange(ref publishCompleted, wanted, check) != check);
            }

            // Same retry loop as add, removing the handler from the current snapshot so concurrent
            // add and remove calls cannot lose each other's changes.
            remove
            {
                EventHandler<PublishEventArgs> check;
                EventHandler<PublishEventArgs> wanted;
                do
                {
                    check = publishCompleted;
                    wanted = (EventHandler<PublishEventArgs>)Delegate.Remove(check, value);
                } while (System.Threading.Interlocked.CompareExchange(ref publishCompleted, wanted, check) != check);
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="MonitoredSubscriptionItem" /> class.
        /// </summary>
        /// <param name="activityManager">The activity manager.</param>
        /// <param name="subscriptionActivityManager">The subscription activity manager.</param>
        /// <param name="monitoredItemId">The monitored item identifier.</param>
        /// <param name="subscriptionid">The inbound (DevAccessSubscriptionSpecifier) subscription identifier.</param>
        /// <param name="monitoredItemSpecifier">The inbound monitored item specifier.</param>
        /// <param name="inboundSubData">The inbound subscription data.</param>
        /// <param name="browsePathPrefix">The browse path prefix.</param>
        /// <param name="trace">The trace.</param>
        /// <param name="callContext">The call context.</param>
        /// <param name="locator">The subscribe children handler locator.</param>
        /// <param name="systemId">system id of the device</param>
        ///  <param name="view">view file of the device</param>
        public MonitoredSubscriptionItem(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, MonitoredItemId monitoredItemId, 
            Fdi.DeviceAccess.SubscriptionId subscriptionid, MonitoredItemSpecifier monitoredItemSpecifier, 
            InboundSubData inboundSubData, string browsePathPrefix, ITrace trace, CallContext callContext, SubscribeChildrenHandlerLocator locator
            ,SystemId systemId, Context view)
        {
            SystemId = systemId;
            ViewContext = view;
            MonitoredItemId = monitoredItemId;
            InboundSubscriptionId = subscriptionid;
            MonitoredItemSpecifier = monitoredItemSpecifier;
            _inboundSubData = inboundSubData;
            ActivityManager = activityManager;
            SubscriptionActivityManager = subscriptionActivityManager;
            _ccsMainSubscriptionIds = new List<SubscriptionId>();
            _browsePathPrefix = browsePathPrefix;
            // Monitoring starts off, so publishes that arrive before StartMonitor only set the
            // republish flag.
            _shouldWatchNode = false;
            _trace = trace;
            CallContext = callContext;
            _subscribeChildrenHandlerLocator = locator;
            _exactlyPublishedSubscriptionIds = new List<SubscriptionId>();
        }

        /// <summary>
        ///     Asynchronously subscribes the specified callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        public IAsyncResult BeginSubscribe(
            AsyncCallback callback,
            Object state)
        {
            // The returned asyncResult is completed right away for the local, missing-handler and
            // exception cases, or later by SubscribeCallback when the CCS subscribe finishes.
            AsyncResult<SubscribeResult> asyncResult = new AsyncResult<SubscribeResult>(callback, state);

            try
            {
                // The item type comes from the node path and, together with the requested
                // attribute, chooses the children handler that later produces values in
                // SubscribeChildrenAndPublish.
                MonitoredItemTypeEnum typeResolved = MonitoredItemTypeResolver.GetMonitoredItemType(MonitoredItemSpecifier.Node.NodePath);
                ISubscribeChildrenHandler handler = _subscribeChildrenHandlerLocator.GetSubscribeChildrenHandler(typeResolved, MonitoredItemSpecifier.Attribute, true);

                if (handler != null)
                {
                    _subscribeChildrenHandler = handler;
                    // The check below looks at the third segment from the end; for example
                    // "Dev/BLOCKS/TB1/Param" splits into four parts and part 1 is "BLOCKS", so no
                    // CCS subscription is made.
                    string[] pathSplit = MonitoredItemSpecifier.Node.NodePath.Split('/');

                    if (pathSplit.Length >= 3 && pathSplit[pathSplit.Length - 3].ToUpper() == "BLOCKS")
                    {
                        lock (_ccsMainSubscriptionIds)
                        {
                            // For such block paths the main id is a fresh GUID string with the
                            // system id, made locally, and the request reports Good with the
                            // requested sampling interval.
                            _mainCcsSubscriptionId = new SubscriptionId(Guid.NewGuid().ToString(), SystemId);
                        }

                        SubscribeResult result = new SubscribeResult(StatusCode.Good, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                        asyncResult.SetAsCompleted(result, null, true);
                        return asyncResult;
                    }

                    // For other paths the main subscription is made in CCS below the root node, on
                    // the prefixed relative path and the mapped attribute, with this item as the
                    // IPublishing target for its Publish and NotifySubscriptionGone calls.
                    SubscribeSpecifier subscribeSpecifier = new SubscribeSpecifier(ActivityManager.RootNodeId,
                                                                                   GetRelativePathWithPathPrefix(),
                                                                                   AttributeMapping.GetAttribute(MonitoredItemSpecifier.Attribute, typeResolved),
                                                                                   MonitoredItemSpecifier.SamplingInterval,
                                                                                   CallContext, SystemId, this, null);

                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - MonitoredSubscriptionItem, DeviceAccess.LightweightSubscription",
                                     String.Format("Subscribe to CCS nodePath[{0}], attribute[{1}]",
                                                   subscribeSpecifier.NodeRelativePath,
                                                   subscribeSpecifier.AttributeName));

                    // Our asyncResult travels as the CCS call's state, so SubscribeCallback can
                    // complete it with the translated result.
                    SubscriptionActivityManager.BeginSubscribe(subscribeSpecifier, SubscribeCallback, asyncResult);
                }
                else
                {
                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - MonitoredSubscriptionItem",
                                      String.Format("Subscribe children handler not found nodePath[{0}], attribute[{1}]",
                                                    MonitoredItemSpecifier.Node.NodePath, MonitoredItemSpecifier.Attribute));
                    // Without a handler no value could ever be produced, so the subscribe ends at
                    // once with Bad.
                    SubscribeResult result = new SubscribeResult(StatusCode.Bad, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                    asyncResult.SetAsCompleted(result, null, true);
                    return asyncResult;
                }
            }
            catch (Exception)
            {
                // Any exception while resolving or starting the subscribe is traced and turned
                // into a Bad result on the already-returned asyncResult, so the caller is still
                // completed.
                _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - BeginSubscribe", "Issue in BeginSubscribe");
                SubscribeResult failedResult = new SubscribeResult(StatusCode.Bad, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                asyncResult.SetAsCompleted(failedResult, null, true);
            }

            return asyncResult;
        }

        /// <summary>
        ///     Subscribe callback.
        /// </summary>
        /// <param name="asyncResult">The asynchronous result.</param>
        private void SubscribeCallback(
            IAsyncResult asyncResult)
        {
            // The state passed to BeginSubscribe is the DeviceAccess asyncResult that must be
            // completed here.
            AsyncResult<SubscribeResult> asyncResultForSubscribe = (AsyncResult<SubscribeResult>)asyncResult.AsyncState;
            Velledex.CCS.InformationModel.Interfaces.Results.SubscribeResult ccsSubscribeResult = SubscriptionActivityManager.EndSubscribe(asyncResult);
            // Starts as Bad; only the branches below that succeed replace it, so any unexpected
            // status type leaves the caller with Bad.
            SubscribeResult result = new SubscribeResult(StatusCode.Bad, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);

            if (ccsSubscribeResult.Status.IsSuccessful)
            {
                result = new SubscribeResult(StatusCode.Good, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                lock (_ccsMainSubscriptionIds)
                {
                    // On success the CCS-issued id becomes the main id, which
                    // UnsubscribeAll(CallContext) later releases.
                    _mainCcsSubscriptionId = ccsSubscribeResult.SubscriptionId;
                }
                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - DeviceAccess.Subscriptions, DeviceAccess.LightweightSubscription",
                                  String.Format("Subscribe callback from CCS nodePath[{0}]", ccsSubscribeResult.Node.BrowsePath));
            }
            else
            {
                // A failed CCS subscribe whose status data is CommonStatus.Success or
                // InformationModelStatus.SameSubscriptionAlreadyExists is still accepted if the
                // attribute can be read.
                object statusData = ccsSubscribeResult.Status.StatusData;
                bool isCommonOrSameSubscription = statusData is CommonStatus
                    || (statusData is InformationModelStatus
                        && (InformationModelStatus)statusData == InformationModelStatus.SameSubscriptionAlreadyExists);

                if (isCommonOrSameSubscription
                    && ((CommonStatus)statusData == CommonStatus.Success
                        || (InformationModelStatus)statusData == InformationModelStatus.SameSubscriptionAlreadyExists))
                {
                    // The attribute is read once from CCS; a GoodInvalidRange status or a read
                    // exception rejects it with BadAttributeIdInvalid.
                    if (IsValidAttributeForSubscription(MonitoredItemSpecifier))
                    {
                        lock (_ccsMainSubscriptionIds)
                        {
                            // The accepted case has no CCS-issued id, so a local id made from the
                            // system id alone stands in as the main id.
                            _mainCcsSubscriptionId = new SubscriptionId(SystemId);
                            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions", "Requested attribute not valid for subscription");
                        }

                        // Recording the local id here makes UnsubscribeAll(CallContext) wrap its
                        // unsubscribe status in ConstantPublishingServiceStatus.
                        _exactlyPublishedSubscriptionIds.Add(_mainCcsSubscriptionId);
                        // Reported as Good with a revised sampling interval of 0 instead of the
                        // requested one.
                        result.RevisedSamplingInterval = 0;
                        result.ResultCode = StatusCode.Good;
                        result.MonitoredItemId = MonitoredItemId;
                        _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions", "Main subscription fake for different attributes");
                    }
                    else
                    {
                        result = new SubscribeResult(StatusCode.BadAttributeIdInvalid, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                    }
                }
                else if (statusData is InformationModelStatus)
                {
                    // Other information model statuses map to DeviceAccess codes: a missing node
                    // id path gives BadNodeIdInvalid, a duplicate subscription gives
                    // BadAttributeIdInvalid, and any other gives Bad.
                    switch ((InformationModelStatus)statusData)
                    {
                        case InformationModelStatus.NodeIdPathRequired:
                            result = new SubscribeResult(StatusCode.BadNodeIdInvalid, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                            break;
                        case InformationModelStatus.SameSubscriptionAlreadyExists:
                            result = new SubscribeResult(StatusCode.BadAttributeIdInvalid, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                            break;
                        default:
                            result = new SubscribeResult(StatusCode.Bad, MonitoredItemId, MonitoredItemSpecifier.SamplingInterval);
                            break;
                    }
                }

                _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions", "Main subscription failed");
            }

            // Completes the caller's request in every branch, including the failure branches.
            asyncResultForSubscribe.SetAsCompleted(result, null, true);
        }

        /// <summary>
        ///     Checks if attribute is valid for subscription from datalink server.
        /// </summary>
        /// <param name="subscriptionSpecifier">The subscription specifier.</param>
        /// <returns>true if valid and false if not.</returns>
        private bool IsValidAttributeForSubscription(MonitoredItemSpecifier subscriptionSpecifier)
        {
            string ccsAttributeName;
            bool returnValue = true;

            // Maps the DeviceAccess attribute to the CCS attribute name to read; Handling and
            // Validity both read "Handling", and any unmapped attribute falls back to "Name".
            switch (subscriptionSpecifier.Attribute)
            {
                case AttributeType.Name:
                    ccsAttributeName = "Name";
                    break;
                case AttributeType.Help:
                    ccsAttributeName = "Help";
                    break;
                case AttributeType.Value:
                    ccsAttributeName = "Value";
                    break;
                case AttributeType.Label:
                    ccsAttributeName = "Label";
                    break;
                case AttributeType.ArrayDimensions:
                    ccsAttributeName = "ArrayDimensions";
                    break;
                case AttributeType.Handling:
                case AttributeType.Validity:
                    ccsAttributeName = "Handling";
                    break;
                case AttributeType.ValueRank:
                    ccsAttributeName = "ValueRank";
                    break;
                case AttributeType.ScalingFactor:
                    ccsAttributeName = "ScalingFactor";
                    break;
                case AttributeType.Units:
                    ccsAttributeName = "Units";
                    break;
                case AttributeType.VariableType:
                    ccsAttributeName = "VariableType";
                    break;
                case AttributeType.ListOfRanges:
                    ccsAttributeName = "ListOfRanges";
                    break;
                case AttributeType.EnumeratedItemSet:
                    ccsAttributeName = "EnumeratedItemSet";
                    break;
                case AttributeType.EnumeratedItemValue:
                    ccsAttributeName = "EnumeratedItemValue";
                    break;
                case AttributeType.BitEnumeratedItemSet:
                    ccsAttributeName = "BitEnumeratedItemSet";
                    break;
                default:
                    ccsAttributeName = "Name";
                    break;
            }
            // Reads the node of this item's MonitoredItemSpecifier; the parameter only supplies
            // the attribute.
            ReadSpecifier readSpecifier = new ReadSpecifier(ActivityManager.RootNodeId, MonitoredItemSpecifier.Node.NodePath, new[] { ccsAttributeName }, CallContext, SystemId);
            ReadResult readSpecifierResult;

            try
            {
                // End is called right after Begin, so the read is used as a blocking call and the
                // empty callback does nothing.
                IAsyncResult readAsyncResult = ActivityManager.BeginRead(readSpecifier, ar => { }, null);
                readSpecifierResult = ActivityManager.EndRead(readAsyncResult);
            }
            catch (Exception)
            {
                // A read that throws counts as not valid.
                _trace.TraceData(TraceEventTypes.Information, "UIP Hosting - IsValidAttributeForSubscription", "Read failed subscription");
                return false;
            }

            // With no attribute results there is nothing to reject, so the attribute is treated as
            // valid.
            if (readSpecifierResult.AttributeReadResults == null)
            {
                return returnValue;
            }

            // Only the first result matters, since exactly one attribute name was requested.
            var attriResult = readSpecifierResult.AttributeReadResults.First();

            if (attriResult.Status.IsSuccessful)
            {
                return returnValue;
            }

            // Only GoodInvalidRange makes the attribute invalid; a failed read with any other
            // status still returns true.
            if (attriResult.Status.StatusData is InformationModelStatus &&
                ((InformationModelStatus)attriResult.Status.StatusData) == InformationModelStatus.GoodInvalidRange)
            {
                returnValue = false;
                return returnValue;
            }

            return returnValue;
        }

        /// <summary>
        ///     Gets the relative path with path prefix.
        /// </summary>
        /// <returns>the relative path with path prefix</returns>
        private string GetRelativePathWithPathPrefix()
        {
            // The node path loses its root part, and the browse prefix is put in front unless the
            // full node path already contains it anywhere; with prefix "P/" and a path holding no
            // "P/", the result is "P/" plus the rootless path.
            string subscribeRelativePath = MonitoredItemTypeResolver.GetBrowsePathWithNoRoot(MonitoredItemSpecifier.Node.NodePath);

            if (!MonitoredItemSpecifier.Node.NodePath.Contains(_browsePathPrefix))
            {
                subscribeRelativePath = _browsePathPrefix + subscribeRelativePath;
            }

            return subscribeRelativePath;
        }

        /// <summary>
        ///     Ends the subscribe.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns></returns>
        public SubscribeResult EndSubscribe(IAsyncResult asyncResult)
        {
            // Gives back the result set by BeginSubscribe or SubscribeCallback through
            // SetAsCompleted.
            return ((AsyncResult<SubscribeResult>)asyncResult).EndInvoke();
        }

        /// <summary>
        ///     Starts the monitor subscription.
        /// </summary>
        public void StartMonitor()
        {
            // Only enables publishing; it does not start a pass, so the first value is sent on the
            // next Publish call.
            _shouldWatchNode = true;
        }

        /// <summary>
        ///     Stops the monitor subscription.
        /// </summary>
        public void StopMonitor()
        {
            // Clears the stored notifications and stops the resend timer so that no further values
            // reach the inbound callback.
            _shouldWatchNode = false;
            StopAndClearPublishLoop();
        }

        /// <summary>
        /// Subscribes the children and publish asynchronously.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SubscribeChildrenAndPublishAsync(PublishResult result)
        {
            // Check and set happen under one lock, so two Publish calls cannot both start a pass.
            lock (_publishingResultLockObj)
            {
                // A busy or stopped item only records the request; a running pass sees the flag in
                // its finally block and starts one follow-up pass.
                if (_isInProgress || !_shouldWatchNode)
                {
                    _isRepublishRequested = true;
                    return;
                }

                _isInProgress = true;
            }

            // Checked again outside the lock because StopMonitor may have run in between; in that
            // case the in-progress flag is reset so later calls are not blocked.
            if (_shouldWatchNode)
            {
                Thread thread = new Thread(SubscribeChildrenAndPublish);
                thread.Start(result);
            }
            else
            {
                lock (_publishingResultLockObj)
                {
                    _isInProgress = false;
                }
            }
        }

        /// <summary>
        /// Subscribes the children and publish.
        /// </summary>
        /// <param name="state">The state.</param>
        private void SubscribeChildrenAndPublish(object state)
        {
            try
            {
                // Null when this pass was started from the finally block's follow-up, which passes
                // no state.
                PublishResult result = state as PublishResult;
                PerformanceRecorder perfRecorder = new PerformanceRecorder(_trace);
                perfRecorder.Start();
                perfRecorder.AddMark(String.Format("SubscribeAndPublish - [{0}]", MonitoredItemSpecifier.Node.NodePath));

                Tuple<DataValue, StatusCode> subscribedValue = null;
                // Handlers that implement IPublishAwareHandler read the value straight from the
                // CCS publish result; others resubscribe the children to get it.
                IPublishAwareHandler publishAwareHandler = _subscribeChildrenHandler as IPublishAwareHandler;

                if (result != null && publishAwareHandler != null)
                {
                    subscribedValue = publishAwareHandler.GetDataValueFromPublish(result, GetRelativePathWithPathPrefix(), this);
                }
                else
                {
                    // Without a publish result or a publish-aware handler, the handler subscribes
                    // the child nodes again and returns their combined value, status and new CCS
                    // subscription ids.
                    SubscribeChildrenResult childrenResult = _subscribeChildrenHandler.SubscribeChildren(this, GetRelativePathWithPathPrefix(), null, perfRecorder);

                    // When the handler's error text locale holds "FakeID", the returned ids are
                    // treated like locally made ids for later unsubscribe reporting.
                    if (childrenResult != null && childrenResult.InnerErrorInfo != null
                        && childrenResult.InnerErrorInfo.ErrorText.Locale.Contains("FakeID"))
                    {
                        _exactlyPublishedSubscriptionIds.AddRange(childrenResult.OutboundSubscriptionIds);
                    }

                    perfRecorder.AddMark("SubscribeAndPublish - SubscribeChildren finished");
                    // Old child subscriptions are dropped only after the new ones exist and before
                    // the new ids are stored, so the cleanup cannot unsubscribe the ids just
                    // returned.
                    UnsubscribeAll();

                    // The new child ids are stored under the shared lock so that
                    // NotifySubscriptionGone and UnsubscribeAll see a consistent list; the trace
                    // lists each id, with null or none written as text.
                    lock (_ccsMainSubscriptionIds)
                    {
                        if (childrenResult != null)
                        {
                            _ccsMainSubscriptionIds.AddRange(childrenResult.OutboundSubscriptionIds);
                            StringBuilder subscriptionIdsText = new StringBuilder();

                            if (childrenResult.OutboundSubscriptionIds.Any())
                            {
                                foreach (SubscriptionId subscriptionId in childrenResult.OutboundSubscriptionIds)
                                {
                                    if (subscriptionId != null)
                                    {
                                        subscriptionIdsText.AppendLine("    " + subscriptionId);
                                    }
                                    else
                                    {
                                        subscriptionIdsText.AppendLine("    null");
                                    }
                                }
                            }
                            else
                            {
                                subscriptionIdsText.AppendLine("    none");
                            }

                            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions",
                                String.Format("New outbound subscription IDs added{1}  MonitoredSubscriptionItem [{3}]{1}  Inbound subscription ID [{0}]{1}  Added Outbound Subscription IDs {1}[{1}{2}{1}]",
                                              InboundSubscriptionId.ToFullString(),
                                              Environment.NewLine,
                                              subscriptionIdsText,
                                              MonitoredItemId.ToFullString()));
                        }
                    }

                    // The children branch yields a value only when the handler returned a result;
                    // otherwise subscribedValue stays null and nothing is published.
                    if (childrenResult != null)
                    {
                        subscribedValue = new Tuple<DataValue, StatusCode>(childrenResult.Value, childrenResult.StatusCode);
                    }
                }

                // Publishes only while monitoring and only for a non-null value that differs from
                // the last one in type, value or status; IsDataValueDifferent also stores the new
                // value as the last one.
                if (_shouldWatchNode && subscribedValue != null && subscribedValue.Item1 != null
                    && IsDataValueDifferent(subscribedValue.Item1, subscribedValue.Item2))
                {
                    FdiList<ChangeNotificationData> notifications = new FdiList<ChangeNotificationData>();
                    // Source and server timestamps both take the current UTC time, and the item's
                    // client handle ties the notification to the DeviceAccess monitored item.
                    ChangeNotificationData notificationData = new ChangeNotificationData(subscribedValue.Item1, subscribedValue.Item2, DateTime.UtcNow, DateTime.UtcNow, MonitoredItemSpecifier.ClientHandle, null);
                    notifications.Add(notificationData);

                    // Any exception while building this detailed trace, such as from the Substring
                    // calls around "UID" or a null Value, is caught and traced so the publish
                    // still goes ahead.
                    try
                    {
                        _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions",
                        String.Format(
                             "Publish new layout " +
                            "{2}" +
                           "[{2}{0}" +
                           "{2}]{2}  ClientHandle [{1}]{2}  NodePath [{6}...{7}]{2}  Subscribe Handler return DataType [{5}]" +
                           "{2}  DataValue.DataType [{3}]{2}  Actual DataType [{4}]{2}  StatusCode [{8}]",
                           notificationData.Value.Value,
                           MonitoredItemSpecifier.ClientHandle,
                           Environment.NewLine,
                           notificationData.Value.DataType,
                           notificationData.Value.Value.GetType(),
                           subscribedValue.Item1.GetType(),
                           MonitoredItemSpecifier.Node.NodePath.Substring(0, MonitoredItemSpecifier.Node.NodePath.IndexOf("UID", System.StringComparison.Ordinal)+3),
                           MonitoredItemSpecifier.Node.NodePath.Substring(MonitoredItemSpecifier.Node.NodePath.IndexOf("UID", System.StringComparison.Ordinal) + 3 + MonitoredItemSpecifier.Node.NodePath.Substring(MonitoredItemSpecifier.Node.NodePath.IndexOf("UID", System.StringComparison.Ordinal) + 3).LastIndexOf(":Index).", System.StringComparison.Ordinal) + 1),
                           subscribedValue.Item2));
                    }
                    catch(Exception)
                    { 
                    _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - SubscribeChildrenAndPublish", "Issue in logging of information in trace. Possible because of FFO file DD");
                    }

                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - DeviceAccess.Publish", "Publishing new value for [" + MonitoredItemSpecifier.Node.NodePath + "]");

                    // The send and the swap of the stored list happen under the lock that the
                    // timer tick also takes, so a tick never sends a half-replaced list.
                    lock (_fastMonitoringResultsListLockObj)
                    {
                        if (_inboundSubData != null)
                        {
                            if (notifications.Count > 0)
                            {
                                // Sends the change at once, then keeps the same list for the timer
                                // and restarts the timer so the next resend is a full update
                                // interval away.
                                _inboundSubData.Callback.Invoke(InboundSubscriptionId, notifications);
                                _fastMonitoringResultsForNotification = notifications;
                                StartMonitoringPublishLoop();
                            }
                        }
                    }
                }

                // The handler is copied to a local so a concurrent remove cannot null it between
                // the check and the call; it is raised after each pass, whether or not a value was
                // sent.
                EventHandler<PublishEventArgs> handler = publishCompleted;
                if (handler != null)
                {
                    handler.Invoke(this, new PublishEventArgs(MonitoredItemId));
                }

                perfRecorder.AddMark("SubscribeAndPublish finished");
                perfRecorder.StopAndTrace();
            }
            catch (Exception ex)
            {
                // Exceptions from the pass are only traced; the finally block still releases the
                // in-progress flag.
                _trace.TraceData(TraceEventTypes.Error, "UIP Hosting -  DeviceAccess.Subscriptions", "Exception caught during Publish", ex);
            }
            finally
            {
                // Ends the pass under the lock and, if a publish arrived meanwhile and monitoring
                // is still on, starts exactly one follow-up pass with no publish result, so
                // several requests in a row lead to a single rerun.
                lock (_publishingResultLockObj)
                {
                    _isInProgress = false;

                    if (_isRepublishRequested)
                    {
                        _isRepublishRequested = false;

                        if (_shouldWatchNode)
                        {
                            Thread thread = new Thread(SubscribeChildrenAndPublish);
                            thread.Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the update rate for the subscription.
        /// </summary>
        /// <returns>uint update rate</returns>
        private uint GetUpdateRate()
        {
            // The item's sampling interval wins, the subscription's revised update rate is next,
            // and 5000 ms is used when both are 0; for example, sampling 0 with revised rate 1000
            // gives 1000.
            uint updateRateToUse = MonitoredItemSpecifier.SamplingInterval != 0 ? MonitoredItemSpecifier.SamplingInterval : InboundSubscriptionId.RevisedUpdateRate;
            return updateRateToUse != 0 ? updateRateToUse : 5000;
        }

        /// <summary>
        ///     Starts the monitoring publish loop based on update rate, which republishes the last notifications on every tick.
        /// </summary>
        private void StartMonitoringPublishLoop()
        {
            // Any previous timer is stopped so that only the newest timer resends.
            if(_monitoringPublishLoopTimer != null)
            _monitoringPublishLoopTimer.Stop();

            // System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default,
            // so MonitorLoopPublish runs every interval until stopped.
            _monitoringPublishLoopTimer = new System.Timers.Timer
                                               {
                                                   Interval = GetUpdateRate()
                                               };
            _monitoringPublishLoopTimer.Elapsed += MonitorLoopPublish;
            _monitoringPublishLoopTimer.Start();
        }

        /// <summary>
        /// Stops and clears publish loop.
        /// </summary>
        private void StopAndClearPublishLoop()
        {
            // Empties the stored list so that even a tick already running sends nothing.
            _fastMonitoringResultsForNotification.Clear();

            if (_monitoringPublishLoopTimer != null)
            {
                _monitoringPublishLoopTimer.Stop();
            }
        }

        /// <summary>
        ///     Notifies subscription is gone.
        /// </summary>
        /// <param name="subGoneResult">The sub gone result.</param>
        public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting -  DeviceAccess.Subscriptions",
                String.Format("SubscriptionGone [{1}] - Attribute [Name={0}]",
                              subGoneResult.AttributeName,
                              subGoneResult.SubscriptionId));

            // A gone main subscription only clears the main id; otherwise the first matching child
            // id is removed, and an unknown id changes nothing.
            if (_mainCcsSubscriptionId == subGoneResult.SubscriptionId)
            {
                _mainCcsSubscriptionId = null;
            }
            else
            {
                lock (_ccsMainSubscriptionIds)
                {
                    for (int i = 0; i < _ccsMainSubscriptionIds.Count; i++)
                    {
                        if (_ccsMainSubscriptionIds[i] == subGoneResult.SubscriptionId)
                        {
                            _ccsMainSubscriptionIds.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the specified publish result.
        /// </summary>
        /// <param name="publishResult">The publish result.</param>
        public void Publish(PublishResult publishResult)
        {
            _trace.TraceEvent(TraceEventTypes.Information,
                "UIP Hosting -  DeviceAccess.Subscriptions, DeviceAccess.Publish",
                String.Format("Publish [{2}] - Attribute [Name={0}, Value={1}]",
                               publishResult.AttributeName, 
                publishResult.AttributeValue,
                MonitoredItemId.ToFullString()));

            // Each CCS publish only starts, or queues, a background pass; the publish value is
            // passed on for publish-aware handlers.
            SubscribeChildrenAndPublishAsync(publishResult);
        }

        /// <summary>
        ///     Unsubscribes all CCS child and main monitored item subscriptions due to the DA subscription being unsubscribed.
        /// </summary>
        /// <param name="callContext">The call context.</param>
        /// <returns>unsubscribe result</returns>
        public UnsubscribeResult UnsubscribeAll(CallContext callContext)
        {
            Velledex.CCS.InformationModel.Interfaces.Results.UnsubscribeResult unsubscribeResult = null;
            // Collects the main id and a snapshot of the child ids so that the unsubscribe calls
            // below run outside the lock.
            List<SubscriptionId> ccsSubIds = new List<SubscriptionId>();
            if (_mainCcsSubscriptionId != null)
            {
                ccsSubIds.Add(_mainCcsSubscriptionId);
            }

            lock (_ccsMainSubscriptionIds)
            {
                ccsSubIds.AddRange(_ccsMainSubscriptionIds);
            }

            // Resending is stopped before unsubscribing so that no more values go out for this
            // item.
            StopAndClearPublishLoop();

            foreach (SubscriptionId item in ccsSubIds)
            {
                UnsubscribeSpecifier unsubscribeSpecifier = new UnsubscribeSpecifier(item, callContext, SystemId);
                // Each unsubscribe is used as a blocking call by calling End right after Begin,
                // one id after another.
                IAsyncResult asyncResult = SubscriptionActivityManager.BeginUnsubscribe(unsubscribeSpecifier, ar => { }, null);
                Velledex.CCS.InformationModel.Interfaces.Results.UnsubscribeResult currentUnsubscribeResult = SubscriptionActivityManager.EndUnsubscribe(asyncResult);

                // A stored failure is kept: once a failed result is held, later results no longer
                // replace it, so the outcome is the first failure, or else the last success.
                if (unsubscribeResult == null || unsubscribeResult.Status.IsSuccessful)
                {
                    unsubscribeResult = currentUnsubscribeResult;

                    // For ids made locally or flagged by the handler, the status is wrapped in a
                    // ConstantPublishingServiceStatus around the CCS status and the id is
                    // forgotten.
                    if (_exactlyPublishedSubscriptionIds.Contains(item))
                    {
                        unsubscribeResult.Status = new Velledex.CCS.Common.Status.Status(null, StatusType.ConstantPublishingServiceStatus, currentUnsubscribeResult.Status, true);
                        _exactlyPublishedSubscriptionIds.Remove(item);
                    }
                }
            }

            // With no ids at all the result stays null, which GetUnsubscribeResult reports as
            // Good.
            return GetUnsubscribeResult(unsubscribeResult);
        }

        /// <summary>
        /// Unsubscribes all.
        /// </summary>
        private void UnsubscribeAll()
        {
            Velledex.CCS.InformationModel.Interfaces.Results.UnsubscribeResult unsubscribeResult = null;
            string logText = String.Format("Unsubscribing to the following CCS subscription IDs:{0}", Environment.NewLine);

            // Runs under the list lock for the whole loop, so NotifySubscriptionGone and the
            // storing of new ids wait until all child unsubscribes are done.
            lock (_ccsMainSubscriptionIds)
            {
                if (_ccsMainSubscriptionIds.Any())
                {
                    foreach (SubscriptionId subscriptionId in _ccsMainSubscriptionIds)
                    {
                        UnsubscribeSpecifier unsubscribeSpecifier = new UnsubscribeSpecifier(subscriptionId, CallContext, SystemId);
                        logText += subscriptionId.ToString();

                        IAsyncResult asyncResult = SubscriptionActivityManager.BeginUnsubscribe(unsubscribeSpecifier, ar => { }, null);
                        Velledex.CCS.InformationModel.Interfaces.Results.UnsubscribeResult currentUnsubscribeResult = SubscriptionActivityManager.EndUnsubscribe(asyncResult);
                        logText += String.Format(" - {1}{0}", Environment.NewLine, (currentUnsubscribeResult.Status.IsSuccessful ? "Success" : "Failure"));

                        // Keeps the first failed result, the same as the public overload, while
                        // the log text still records every id as Success or Failure.
                        if (unsubscribeResult != null && !unsubscribeResult.Status.IsSuccessful)
                        {
                            continue;
                        }

                        unsubscribeResult = currentUnsubscribeResult;
                    }

                    // Child ids are forgotten even when some unsubscribes failed.
                    _ccsMainSubscriptionIds.Clear();
                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - DeviceAccess", logText);
                }
            }

            GetUnsubscribeResult(unsubscribeResult);
        }

        /// <summary>
        /// Gets the unsubscribe result.
        /// </summary>
        /// <param name="result">The unsub result.</param>
        /// <returns>unsubscribe result</returns>
        private UnsubscribeResult GetUnsubscribeResult(Velledex.CCS.InformationModel.Interfaces.Results.UnsubscribeResult result)
        {
            UnsubscribeResult callBackResult = null;
            // A null result means no id was unsubscribed, which counts as Good; otherwise the CCS
            // status gives Good or BadUnexpectedError.
            if (result == null)
            {
                callBackResult = new UnsubscribeResult(StatusCode.Good);
            }
            else
            {
                callBackResult = result.Status.IsSuccessful ?
                                     new UnsubscribeResult(StatusCode.Good) : new UnsubscribeResult(StatusCode.BadUnexpectedError);
            }
            return callBackResult;
        }

        /// <summary>
        /// Determines whether [is data value different] [the specified data value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="qualifier">The qualifier.</param>
        /// <returns>true if different and false if not</returns>
        private bool IsDataValueDifferent(DataValue value, StatusCode qualifier)
        {
            // The new value and status become the stored previous ones before the comparison, so
            // each call compares against the call before it.
            DataValue previousValue = _previousPublishedValue;
            StatusCode previousQualifier = _previousPublishedQualifier;
            _previousPublishedValue = value;
            _previousPublishedQualifier = qualifier;

            bool returnValue;

            // The first call always counts as different; after that a change in data type, in
            // Value by Equals, or in status counts, so publishing 5 Good then 5 Good returns false
            // the second time, while 5 then 5 Uncertain returns true.
            if (previousValue == null)
            {
                returnValue = true;
            }
            else if (value.DataType != previousValue.DataType)
            {
                returnValue = true;
            }
            else if (!value.Value.Equals(previousValue.Value))
            {
                returnValue = true;
            }
            else if (qualifier != previousQualifier)
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        ///     Republishes the last notifications on each tick of the monitoring loop.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private void MonitorLoopPublish(
            Object sender,
            System.Timers.ElapsedEventArgs e)
        {
            // Shares the lock with the publish pass so a tick sees either the old or the new list,
            // never a swap in progress.
            lock (_fastMonitoringResultsListLockObj)
            {
                if (_inboundSubData != null)
                {
                    // An empty or cleared list means nothing is sent on this tick; otherwise the
                    // last notifications are sent again unchanged.
                    if (_fastMonitoringResultsForNotification?.Count > 0)
                    {
                        _inboundSubData.Callback.Invoke(InboundSubscriptionId, _fastMonitoringResultsForNotification);
                    }
                }
            }
        }
    }
}

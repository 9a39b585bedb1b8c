/*
 * Handles content subscription for a top-level menu. AsyncEndInitiateSubscription subscribes
 * through the node's IUidLayout, stores the returned id in _subscriptionId and announces it on the
 * event aggregator. Publish then buffers successful results for that id on _uipStack, and on the
 * first one it starts ProcessPublishedContentAsync on a long-running task. _initialized, guarded
 * by _uipStackLockObj, decides which publish starts that task. Child items are subscribed
 * separately by AsyncInitiateItemSubscription, and CanClose may submit pending changes before
 * allowing a close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, IDisposable, IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IActionStateNotification, IItemViewModelDataInitialization, ISubscribable, IItemBehavior
    {
        #region Public Properties

        /// <summary>
        /// The setter is private, so only code inside this class can replace the callback held in
        /// _rendererErrorNotificationCallback.
        /// </summary>
        public IRendererErrorNotificationCallback RendererErrorNotificationCallback
        {
            get { return _rendererErrorNotificationCallback; }
            private set { _rendererErrorNotificationCallback = value; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// A null result throws ArgumentNullException before anything is logged. Every non-null
        /// result is logged with its status before being filtered, so rejected publishes still
        /// leave a receipt entry.
        /// </summary>
        public void Publish(PublishContentResult publishResult)
        {
            if (publishResult == null)
            {
                throw new ArgumentNullException("publishResult");
            }

            var receiveLogEntry = new TopLevelContainerLogEntry(
                "TopLevelMenu receives a publish.\nLabel: " + this.Label +
                string.Format("\nSubscription Id: {0}", publishResult.SubscriptionId),
                new List<string> { "Publish" },
                TraceEventType.Information);
            receiveLogEntry.ExtendedProperties.Add("PublishStatus", publishResult.Status);
            Logger.Log(receiveLogEntry);

            // Only successful results for the subscription id stored in _subscriptionId are buffered; with _subscriptionId
            // still null, results for any other id are logged as disregarded.
            if (publishResult.Status.IsSuccessful &&
                publishResult.SubscriptionId == _subscriptionId)
            {
                // The result is pushed before the processing task is started below, so the
                // first-load task always finds at least this result on _uipStack.
                _uipStack.Push(publishResult);
                // Set only inside the lock, so at most one publish sees the first-load transition
                // even when publishes arrive concurrently; later publishes are only pushed to _uipStack.
                bool isFirstLoad = false;
                lock (_uipStackLockObj)
                {
                    if (!_initialized)
                    {
                        Logger.Log(new TopLevelContainerLogEntry(
                            "TopLevelMenu process published data.\nLabel: " + this.Label +
                            string.Format("\nSubscription Id: {0}", publishResult.SubscriptionId),
                            new List<string> { "Publish" },
                            TraceEventType.Information));
                        _initialized = true;
                        // This is always true here, because _initialized was just set inside the
                        // same lock.
                        isFirstLoad = _initialized;
                    }
                }

                // StartNew<Task> returns a Task<Task> that is not awaited, so Publish returns
                // while ProcessPublishedContentAsync runs on its own long-running thread.
                if (isFirstLoad)
                {
                    // Using the new task factory for persuading this publish using the TaskCreationOptions.LongRunning option.
                    Task.Factory.StartNew<Task>(ProcessPublishedContentAsync, TaskCreationOptions.LongRunning);
                }
            }
            else
            {
                // Reached for a result whose status is not successful or whose id differs from
                // _subscriptionId; nothing is pushed.
                Logger.Log(new TopLevelContainerLogEntry("[" + this.GetType().Name + "] TopLevel : " + this.Label + " -- Disregard Published Data", TraceEventType.Information));
            }
        }

        /// <summary>
        /// args.Argument must be a List&lt;IItemViewModel&gt; or null. Any other type throws
        /// InvalidCastException, which the catch below logs. Items that are not ISubscribable are
        /// skipped, and each InitiateSubscriptionAsync call is started without waiting for it.
        /// </summary>
        private void AsyncInitiateItemSubscription(DoWorkEventArgs args)
        {
            try
            {
                var itemList = (List<IItemViewModel>)args.Argument;
                if (itemList != null)
                {
                    // The loop stops early if this.ItemList becomes null. The count is taken from
                    // a fresh copy of itemList on every iteration.
                    for (var i = 0; this.ItemList != null && i < itemList.ToList().Count; i++)
                    {
                        var item = itemList[i] as ISubscribable;
                        if (item != null)
                        {
                            item.InitiateSubscriptionAsync();
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // The exception is logged and not rethrown, so the caller of this method does not
                // see the failure.
                var logentryCompositeException =
                 new TopLevelContainerLogEntry("An exception occurred while processing the InitiateItemSubscrtionAsync...",
                     TraceEventType.Error);
                logentryCompositeException.ExtendedProperties.Add("Error", exc);
                Logger.Log(logentryCompositeException);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// All work runs synchronously on the calling thread, and a completed task is always
        /// returned, even after an exception, which is only logged.
        /// </summary>
        private Task AsyncEndInitiateSubscription()
        {
            try
            {
                // Subscribes only while no subscription id is held; once _subscriptionId is set, later calls
                // return without touching _uipStack.
                if (_subscriptionId == null)
                {
                    // Buffered results from before this subscription are dropped so _uipStack only holds
                    // content for the id about to be stored.
                    _uipStack.Clear();
                    Logger.Log(new TopLevelContainerLogEntry("[" + this.GetType().Name + "] Item : " + this.Label + " -- Subscription to Content Started", TraceEventType.Information));

                    SingleResult<SubscriptionId> subResult = null;
                    // UidNode is preferred. UidBaseNode is tried only when UidNode is null or not
                    // an IUidLayout. If neither qualifies, subResult stays null and the
                    // subscription is logged as inactive.
                    var selector = this.UidNode as IUidLayout;
                    if (this.UidNode != null && selector != null)
                    {
                        // This view model passes itself as the subscriber, which is how later
                        // results arrive at Publish.
                        subResult = selector.SubscribeToContent(this, null);
                    }
                    else
                    {
                        var baseSelector = UidBaseNode as IUidLayout;
                        if (this.UidBaseNode != null && baseSelector != null)
                        {
                            subResult = baseSelector.SubscribeToContent(this, null);
                        }
                    }

                    Logger.Log(new TopLevelContainerLogEntry("[" + this.GetType().Name + "] Item : " + this.Label + " -- Subscription to Content Ended", TraceEventType.Information));

                    // A failed or missing result leaves _subscriptionId null, so a later call will
                    // clear _uipStack and try to subscribe again.
                    if (subResult != null && subResult.Status.IsSuccessful)
                    {
                        // From here on, Publish accepts results carrying this id.
                        _subscriptionId = subResult.Data;

                        Logger.Log(new TopLevelContainerLogEntry("[" + this.GetType().Name + "] Item : " + this.Label + " -- Active Subscription to Content", TraceEventType.Information));
                        var typeName = this.GetType().Name;

                        // The tracked item tags the id with the menu label and the runtime type
                        // name, so subclasses are reported under their own name.
                        var trackSubscriptionEvent =
                            new TrackedSubscriptionItem(_subscriptionId,
                               new List<string> { "TopLevelMenuLabel:" + this.Label,
                                             "TopLevelMenuTypeName:" + typeName });

                        _eventAggregator.GetEvent<SubscribeEvent>().Publish(trackSubscriptionEvent);
                    }
                    else
                    {
                        Logger.Log(new TopLevelContainerLogEntry("[" + this.GetType().Name + "] Item : " + this.Label + " -- Inactive Subscription to Content", TraceEventType.Information));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(new TopLevelContainerLogEntry(String.Format("[{0}] An exception occurred while subscribing to content. Exception: {1}.", this.GetType().Name, ex), TraceEventType.Error));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// ar must be an AsyncResult&lt;Status&gt;. Any exception, including a failed cast or one
        /// raised by EndInvoke, becomes a Faulted status built with a null first argument and
        /// false.
        /// </summary>
        public Status EndInitiateSubscription(IAsyncResult ar)
        {
            try
            {
                return ((AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception)
            {
                return new Status(null, StatusType.Faulted, false);
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Refresh and Revert both end in RefreshState; they differ only in the logged text.
        /// </summary>
        public void Refresh()
        {
            Logger.Log(new TopLevelContainerLogEntry("Refreshing the state of TopLevel \"" + this.Label + "\"", new List<string> { "Refresh()" }, TraceEventType.Information));
            this.RefreshState();
        }

        public void Revert()
        {
            Logger.Log(new TopLevelContainerLogEntry("Reverting the state of TopLevel \"" + this.Label + "\"", new List<string> { "Revert()" }, TraceEventType.Information));
            this.RefreshState();
        }

        /// <summary>
        /// Only logs and calls ResetFlags; no subscription state is touched.
        /// </summary>
        public void PreProcess()
        {
            Logger.Log(new TopLevelContainerLogEntry("Preprocessing the state of TopLevel \"" + this.Label + "\"", new List<string> { "PreProcess()" }, TraceEventType.Information));
            this.ResetFlags();
        }

        /// <summary>
        /// Only the Unknown execution status triggers populating the map and submitting; any other
        /// status allows closing at once without a submit.
        /// </summary>
        public bool CanClose()
        {
            if (_exitAndPostEditActionStatus == ExitAndPostEditActionExecutionStatus.Unknown)
            {
                // The map is populated before the submit, and its Count is read only after
                // SubmitChanges has finished.
                PopulateTagActionsMap();
                // SubmitChanges runs on the thread pool, and .Result blocks the calling thread
                // until it completes, so CanClose returns synchronously.
                var submitted = Task.Run<bool>(SubmitChanges).Result;
                // The non-short-circuit & means both _tagToPresPreEditActionListMap.Count and the submit result are always
                // evaluated; closing is allowed only with _tagToPresPreEditActionListMap empty and a successful submit.
                return _tagToPresPreEditActionListMap.Count == 0 & submitted;
            }
            else
            {
                return true;
            }
        }

        #endregion Public Methods
    }
}

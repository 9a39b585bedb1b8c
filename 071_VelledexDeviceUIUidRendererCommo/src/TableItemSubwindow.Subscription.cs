/*
 * Reads the node's label, help, visibility and validity into the cell's properties, and manages
 * the cell's subscription to the node's visibility. Update, InitiateSubscriptionAsync and
 * UnsubscribeAsync act only when _uidBase is an IBaseNode; otherwise they change nothing, and the
 * subscription calls report success. Subscription ids collect in SubscriptionIdList under
 * _syncRoot. UnsubscribeAsync copies and empties that list before it ends each subscription on a
 * worker thread, so a second call finds nothing left to end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// The node's attributes shown by the table cell (label, help, visibility, validity) and the
    /// subscription to its visibility.
    /// </summary>
    public partial class TableItemSubwindow
    {
        /// <summary>
        /// Reads label, help, visibility and validity of the node.
        /// </summary>
        private void Update()
        {
            // Without a node, the properties keep their current values.
            if (!(_uidBase is IBaseNode node))
            {
                return;
            }

            Label = ReadAttribute(node, "Label") as string ?? string.Empty;
            Help = ReadAttribute(node, "Help") as string ?? string.Empty;
            // A missing, failed or non-bool attribute counts as visible and valid, and a missing
            // label or help becomes an empty string.
            Visibility = ReadAttribute(node, "Visibility") as bool? ?? true;
            Validity = ReadAttribute(node, "Validity") as bool? ?? true;
        }

        /// <summary>
        /// Subscribes to the visibility of the node (published changes arrive in Publish).
        /// </summary>
        public Task<Status> InitiateSubscriptionAsync()
        {
            if (!(_uidBase is IBaseNode node))
            {
                // With no node there is nothing to subscribe, and that counts as success.
                return Task.FromResult(new Status(null, StatusType.Success, true));
            }

            return Task.Run(() =>
            {
                // Subscribe runs on a thread-pool thread, with this cell passed as the subscriber
                // that receives published changes.
                SingleResult<SubscriptionId> result = node.Subscribe("Visibility", this, null);
                if (result?.Status?.IsSuccessful == true && result.Data != null)
                {
                    // The lock is needed because UnsubscribeAsync may copy and clear the list at
                    // the same time on another thread.
                    lock (_syncRoot)
                    {
                        SubscriptionIdList.Add(result.Data);
                    }

                    return result.Status;
                }

                Logger.Log(new LogEntry($"[{GetType().Name}] Subscription to Visibility of {Label} failed.", TraceEventType.Warning));
                // A null result from Subscribe becomes a failure status, so callers always get a
                // status back.
                return result?.Status ?? new Status(null, StatusType.Failure, false);
            });
        }

        /// <summary>
        /// Ends the subscriptions of the node.
        /// </summary>
        public Task<Status> UnsubscribeAsync()
        {
            List<SubscriptionId> subscriptions;
            lock (_syncRoot)
            {
                // The list is copied and cleared in one locked step, so each id is ended only once
                // even if UnsubscribeAsync runs twice.
                subscriptions = SubscriptionIdList.ToList();
                SubscriptionIdList.Clear();
            }

            if (!(_uidBase is IBaseNode node) || subscriptions.Count == 0)
            {
                return Task.FromResult(new Status(null, StatusType.Success, true));
            }

            return Task.Run(() =>
            {
                bool succeeded = true;
                foreach (var subscriptionId in subscriptions)
                {
                    // Every id is tried even after one fails. A null result counts as a failure,
                    // and one failure makes the whole status Failure.
                    succeeded &= node.Unsubscribe(subscriptionId)?.Status?.IsSuccessful == true;
                }

                return new Status(null, succeeded ? StatusType.Success : StatusType.Failure, succeeded);
            });
        }

        private object ReadAttribute(IBaseNode node, string name)
        {
            try
            {
                SingleResult<AttributeValue> result = node.GetAttribute(name);
                // Any exception from GetAttribute is logged and treated like a failed read: null
                // is returned, so Update falls back to its defaults.
                return result?.Status?.IsSuccessful == true ? result.Data?.Value : null;
            }
            catch (Exception exception)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Reading {name} failed: {exception}", TraceEventType.Warning));
                return null;
            }
        }
    }
}

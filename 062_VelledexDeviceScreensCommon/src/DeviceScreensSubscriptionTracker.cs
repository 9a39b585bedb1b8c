/*
 * Keeps a thread-safe record of live subscriptions by listening for subscribe and unsubscribe
 * events on an event aggregator. Events are handled by the same Add and Remove methods that
 * callers can invoke directly. On disposal it logs every subscription still tracked, with its
 * detail lines, then detaches from both events and drops the record, so an instance is not meant
 * to be used after Dispose.
 */
namespace Velledex.DeviceScreens.Common
{
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.DeviceScreens.Common.Logging;
    using Velledex.DeviceUI.UidRenderer.Common.Events;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.Utilities.Common.Interfaces;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;

    public class DeviceScreensSubscriptionTracker : ISubscriptionsTracker, IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly SubscriptionToken _subscribeEventToken;
        private readonly SubscriptionToken _unsubscribeEventToken;
        private bool _isDisposed = false;
        /// <summary>
        /// Keyed by subscription id; a concurrent dictionary lets event handlers and direct callers
        /// add and remove entries from different threads.
        /// </summary>
        private ConcurrentDictionary<SubscriptionId, TrackedSubscriptionItem> _subscriptions = new ConcurrentDictionary<SubscriptionId, TrackedSubscriptionItem>();

        public DeviceScreensSubscriptionTracker(IEventAggregator eventAggregator, ILogger logger)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            _eventAggregator = eventAggregator;
            _logger = logger;
            // Subscribing in the constructor means tracking starts as soon as the instance exists;
            // the tokens are kept so Dispose can detach exactly these handlers.
            _subscribeEventToken = eventAggregator.GetEvent<SubscribeEvent>().Subscribe(OnTrackedSubscribeEventReceieved);
            _unsubscribeEventToken = eventAggregator.GetEvent<UnsubscribeEvent>().Subscribe(OnTRackedUnsubscribeEventRecieved);
        }

        private void OnTrackedSubscribeEventReceieved(TrackedSubscriptionItem item)
        {
            Add(item);
        }

        private void OnTRackedUnsubscribeEventRecieved(SubscriptionId id)
        {
            Remove(id);
        }

        /// <summary>
        /// A null item is rejected; an item is stored only when the key scan finds no match, so a
        /// repeated subscribe keeps the first item and does not replace it.
        /// </summary>
        public void Add(TrackedSubscriptionItem subsItem)
        {
            if (subsItem == null)
            {
                throw new ArgumentNullException("subsItem");
            }

            if (_subscriptions.Keys.FirstOrDefault(item => item.Id.Equals(subsItem.Id)) == null)
            {
                _subscriptions[subsItem.Id] = subsItem;
            }
        }

        /// <summary>
        /// The stored key equal to the given id is looked up first and that key is removed; an id
        /// that is not tracked is ignored without error.
        /// </summary>
        public void Remove(SubscriptionId id)
        {
            SubscriptionId trackedId = _subscriptions.Keys.FirstOrDefault(subId => subId.Equals(id));
            if (trackedId != null)
            {
                TrackedSubscriptionItem subsItem;
                _subscriptions.TryRemove(trackedId,out subsItem);
            }
        }
        /// <summary>
        /// Returns a copied list, so callers can enumerate it while subscriptions keep changing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<SubscriptionId> SubscriptionIds()
        {
            return _subscriptions.Keys.ToList();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The flag makes repeated Dispose calls do nothing after the first.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if(!_isDisposed)
            {
                if (isDisposing)
                {
                    StringBuilder subscriptionLog = new StringBuilder();
                    // With two tracked entries the log starts "Number of subscriptions = [2]",
                    // followed by a heading and, per entry, an " Id=" line and each detail string
                    // indented by three spaces.
                    subscriptionLog.Append(string.Format("Number of subscriptions = [{0}]", _subscriptions.Count));
                    if(_subscriptions.Any())
                    {
                        subscriptionLog.Append("Subsctriptions:\n");
                        foreach (KeyValuePair<SubscriptionId, TrackedSubscriptionItem> item in _subscriptions)
                        {
                            subscriptionLog.Append(string.Format(" Id={0}\n", item.Key));
                            item.Value.SubscriptionDetails.ForEach(str => subscriptionLog.Append("   " + str + "\n"));
                        }
                    }
                    _logger.Log(new DeviceScreensSubscriptionTrackerLogEntry(subscriptionLog.ToString(), TraceEventType.Information));

                    // Detaching both handlers stops later events from reaching this instance,
                    // whose dictionary is set to null just after.
                    _eventAggregator.GetEvent<SubscribeEvent>().Unsubscribe(_subscribeEventToken);
                    _eventAggregator.GetEvent<UnsubscribeEvent>().Unsubscribe(_unsubscribeEventToken);

                    _subscriptions.Clear();
                    _subscriptions = null;
                }
                _isDisposed = true;
            }
        }
    }
}

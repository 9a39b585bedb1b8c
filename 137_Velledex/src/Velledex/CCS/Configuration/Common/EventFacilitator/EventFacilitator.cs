/*
 * Routes typed events by SystemId. Each id gets a SystemEventChannel the first time it is seen,
 * and subscribing, unsubscribing and publishing all go through that provider's channel for the
 * payload type. The dictionary object also serves as the lock for lookups and removals.
 */
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Configuration.Common.EventFacilitator
{
    public class EventFacilitator : IEventFacilitator
    {
        private readonly Dictionary<SystemId, IEventSourceProvider> _facilitators = new Dictionary<SystemId, IEventSourceProvider>();

        public SubscriptionToken Subscribe<TPayload>(SystemId systemId, Action<TPayload> action, Predicate<TPayload> filter)
        {
            lock (_facilitators)
            {
                return GetOrCreate(systemId).GetEventChannel<TPayload>().Subscribe(action, ThreadMode.Current, true, filter);
            }
        }

        public void Unsubscribe<TPayload>(SystemId systemId, SubscriptionToken subscriptionToken)
        {
                lock (_facilitators)
                {
                    // Locking again inside GetOrCreate is allowed because C# locks are reentrant.
                    // Unsubscribing from an unknown id first creates its provider. When the
                    // channel's Unsubscribe returns zero, the id's provider is removed entirely.
                    if (GetOrCreate(systemId).GetEventChannel<TPayload>().Unsubscribe(subscriptionToken) == 0)
                    {
                        _facilitators.Remove(systemId);
                    }
                }
        }

        public void Publish<TPayload>(SystemId systemId, TPayload payload)
        {
            // Only the lookup runs under the lock; the publish itself does not. Publishing to an
            // id with no provider creates one and keeps it.
            GetOrCreate(systemId).GetEventChannel<TPayload>().Publish(payload);
        }

        private IEventSourceProvider GetOrCreate(SystemId systemId)
        {
            IEventSourceProvider props;
            lock (_facilitators)
            {
                if (!_facilitators.TryGetValue(systemId, out props))
                {
                    props = new SystemEventChannel();
                    _facilitators.Add(systemId, props);
                }
            }
            return props;
        }
    }
}

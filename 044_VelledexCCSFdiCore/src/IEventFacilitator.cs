/*
 * Publish-subscribe keyed by system id and payload type; subscribers pass a filter predicate and
 * get a token that Unsubscribe takes.
 */
using Velledex.CCS.Common.Data;
using System;

namespace Velledex.CCS.Fdi.Core
{
    public interface IEventFacilitator
    {
        SubscriptionToken Subscribe<TPayload>(SystemId systemId, Action<TPayload> action, Predicate<TPayload> filter);
        void Unsubscribe<TPayload>(SystemId systemId, SubscriptionToken subscriptionToken);
        void Publish<TPayload>(SystemId systemId, TPayload payload);
    }
}

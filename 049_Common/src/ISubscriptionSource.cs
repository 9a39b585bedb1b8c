/*
 * Contract for a component that exposes the identifiers of its subscriptions.
 */
using Velledex.CCS.Common.Subscription.Interfaces;
using System.Collections.Generic;

public interface ISubscriptionSource
{
    IEnumerable<SubscriptionId> GetSubscriptionIds();
}

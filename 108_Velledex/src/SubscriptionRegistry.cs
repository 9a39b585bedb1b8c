/*
 * Maps item keys to subscription ids and hands out those ids as a subscription source, alongside a
 * separate item key list; starts disabled with both collections empty.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Subscription.Interfaces;

public class SubscriptionRegistry : ISubscriptionSource
{
    public IDictionary<ItemKey, SubscriptionId> Subscriptions;

    public IEnumerable<SubscriptionId> GetSubscriptionIds()
    {
        // Returns the value collection of whatever dictionary the public field currently holds.
        return this.Subscriptions.Values;
    }

    public IList<ItemKey> ItemKeys;

    public bool Enabled { get; set; }

    public SubscriptionRegistry()
    {
        this.Subscriptions = new Dictionary<ItemKey, SubscriptionId>();
        this.ItemKeys = new List<ItemKey>();
        this.Enabled = false;
    }
}

using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;

/// <summary>
/// Keeps which subscriptions watch which items, and which items each subscribed item depends on.
/// </summary>
public interface ISubscriptionRegistry
{
    /// <summary>Adds a subscription handle for a subscribed item.</summary>
    void Register(ItemIdentity key, ISubscriptionHandle value);

    /// <summary>Links items to a subscribed item; gives those not linked to any before.</summary>
    IEnumerable<IdedValueItemReferenceIdentifier> SelectReferences(IEnumerable<ItemIdentity> getPath, ItemIdentity subscriptionPath);

    /// <summary>Whether the item has subscriptions.</summary>
    bool IsRegistered(ItemIdentity key);

    /// <summary>Removes the subscription with the given id; gives it and the items no longer linked.</summary>
    ISubscriptionHandle TryGetSubscription(SubscriptionId subscriptionId, out IEnumerable<ItemIdentity> removedActiveItems);

    /// <summary>Gives the subscribed items that the given items are linked to.</summary>
    IEnumerable<ItemIdentity> FilterItems(IEnumerable<ItemIdentity> remaining);

    /// <summary>Gives the subscription handles of the given subscribed items.</summary>
    IEnumerable<ISubscriptionHandle> GetHandles(IEnumerable<ItemIdentity> remaining);

    /// <summary>Unlinks the given items from a subscribed item; gives those no longer linked.</summary>
    List<ItemIdentity> CollectItems(IEnumerable<ItemIdentity> path, ItemIdentity subscriptionPath);

    /// <summary>Whether the item is still linked to a subscribed item.</summary>
    bool Unregister(ItemIdentity key);
}

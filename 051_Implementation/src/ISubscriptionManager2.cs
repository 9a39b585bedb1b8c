/*
 * Declares a registry keyed by NodeKey that holds each target's event items, listeners and
 * subscription source, and maps a SubscriptionId back to its NodeKey.
 */
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

/// <summary>
/// Keeps track of subscriptions, their items and their listeners.
/// </summary>
public interface ISubscriptionManager2
{
    void AddListener(NodeKey target, ISubscriptionListener listener);

    void RemoveSubscription(SubscriptionId subscriptionId);

    void AddItem(NodeKey target, EventItem item);

    IEnumerable<EventItem> GetItems(NodeKey target);

    bool HasItems(NodeKey target);

    void SetState(NodeKey target, ISubscriptionSource subscription);

    ISubscriptionSource GetState(NodeKey target);

    /// <summary>
    /// Reports a missing id through its bool result, whereas GetSubscription returns the NodeKey
    /// directly.
    /// </summary>
    bool TryGetSubscription(SubscriptionId subscriptionId, out NodeKey target);

    NodeKey GetSubscription(SubscriptionId subscriptionId);

    bool HasListeners(NodeKey target);

    IEnumerable<ISubscriptionListener> GetListeners(NodeKey target);

    /// <summary>
    /// Looks listeners up by NodeId instead of by NodeKey.
    /// </summary>
    IEnumerable<ISubscriptionListener> GetListenersForNode(NodeId nodeId);

    ISubscriptionSource GetSubscriptionState(NodeKey target);
}

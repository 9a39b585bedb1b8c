using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

/// <summary>
/// Keeps track of subscriptions, their items and their listeners.
/// </summary>
public interface ISubscriptionManager2
{
    /// <summary>
    /// Registers a listener for a data target.
    /// </summary>
    void AddListener(DataTarget target, ISubscriptionListener listener);

    void RemoveSubscription(SubscriptionId subscriptionId);

    /// <summary>
    /// Adds an event item to a data target.
    /// </summary>
    void AddItem(DataTarget target, EventItem item);

    IEnumerable<EventItem> GetItems(DataTarget target);

    bool HasItems(DataTarget target);

    /// <summary>
    /// Records the outbound subscription for a target; read back with GetState.
    /// </summary>
    void SetState(DataTarget target, OutboundSubscription subscription);

    OutboundSubscription GetState(DataTarget target);

    /// <summary>
    /// Like GetSubscription, but reports a missing id through the return value.
    /// </summary>
    bool TryGetSubscription(SubscriptionId subscriptionId, out DataTarget target);

    DataTarget GetSubscription(SubscriptionId subscriptionId);

    bool HasListeners(DataTarget target);

    IEnumerable<ISubscriptionListener> GetListeners(DataTarget target);

    /// <summary>
    /// Listeners for all subscriptions of a node.
    /// </summary>
    IEnumerable<ISubscriptionListener> GetListenersForNode(NodeId nodeId);

    OutboundSubscription GetSubscriptionState(DataTarget target);
}

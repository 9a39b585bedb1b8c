/*
 * Keeps per-key subscription bookkeeping in four dictionaries: listeners per key with a reverse
 * index from subscription id to key, pending event items per key, and one outbound source per key.
 * Adding and removing listeners updates both listener maps together, and a key whose list empties
 * is dropped. GetItems and GetState remove what they return, while GetSubscriptionState only
 * reads.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

public class SubscriptionRegistry : ISubscriptionManager2
{
    private readonly IDictionary<NodeKey, IList<ISubscriptionListener>> _monitoredItems;
    /// <summary>
    /// Reverse index that lets RemoveSubscription and the lookups find a listener's key from its
    /// subscription id alone.
    /// </summary>
    private readonly IDictionary<SubscriptionId, NodeKey> _monitoredItemsLookup;
    private readonly IDictionary<NodeKey, IList<EventItem>> _notifiers;
    private readonly IDictionary<NodeKey, ISubscriptionSource> _outboundSubscriptions;

    public SubscriptionRegistry()
    {
        _monitoredItems = new Dictionary<NodeKey, IList<ISubscriptionListener>>();
        _monitoredItemsLookup = new Dictionary<SubscriptionId, NodeKey>();
        _outboundSubscriptions = new Dictionary<NodeKey, ISubscriptionSource>();
        _notifiers = new Dictionary<NodeKey, IList<EventItem>>();
    }

    public void AddListener(NodeKey register, ISubscriptionListener item)
    {
        if (!_monitoredItems.ContainsKey(register)) _monitoredItems.Add(register, new List<ISubscriptionListener>());
        _monitoredItems[register].Add(item);
        // Dictionary.Add throws ArgumentException if this subscription id is already registered,
        // so ids must be unique across all keys.
        _monitoredItemsLookup.Add(item.Subscription.Id, register);
    }

    public void RemoveSubscription(SubscriptionId id)
    {
        var entry = new {Id = id};
        // The indexer throws KeyNotFoundException for an id never added or already removed.
        var context = _monitoredItemsLookup[entry.Id];
        var index = _monitoredItems[context].ToList().FindIndex(i => i.Subscription.Id == entry.Id);
        _monitoredItemsLookup.Remove(entry.Id);
        _monitoredItems[context].RemoveAt(index);
        // Dropping the emptied list keeps GetListeners and GetListenersForNode from seeing keys
        // with no listeners.
        if (_monitoredItems[context].Count == 0) _monitoredItems.Remove(context);
    }

    public void SetState(NodeKey context, ISubscriptionSource value)
    {
        if (!_outboundSubscriptions.ContainsKey(context)) _outboundSubscriptions.Add(context, new SubscriptionSet());
        _outboundSubscriptions[context] = value;
    }

    public ISubscriptionSource GetState(NodeKey context)
    {
        // Throws KeyNotFoundException when nothing is stored; the removal makes a second call for
        // the same key throw as well.
        var downLoad = _outboundSubscriptions[context];
        _outboundSubscriptions.Remove(context);
        return downLoad;
    }

    public bool TryGetSubscription(SubscriptionId id, out NodeKey context)
    {
        return _monitoredItemsLookup.TryGetValue(id, out context);
    }

    /// <summary>
    /// Returns default(NodeKey) when the id is unknown instead of throwing.
    /// </summary>
    public NodeKey GetSubscription(SubscriptionId id)
    {
        NodeKey context;
        TryGetSubscription(id, out context);
        return context;
    }

    public void AddItem(NodeKey register, EventItem item)
    {
        if (!_notifiers.ContainsKey(register)) _notifiers.Add(register, new List<EventItem>());
        _notifiers[register].Add(item);
    }

    public IEnumerable<EventItem> GetItems(NodeKey context)
    {
        // An unknown key yields a fresh empty list, and Remove on a missing key does nothing, so
        // this method does not throw.
        IEnumerable<EventItem> notifiers = new List<EventItem>();
        if (_notifiers.ContainsKey(context)) notifiers = _notifiers[context];
        _notifiers.Remove(context);
        return notifiers;
    }

    public bool HasItems(NodeKey context)
    {
        bool Predicate(KeyValuePair<NodeKey, IList<EventItem>> item)
        {
            return NodeKey.AreEqual(item.Key, context);
        }

        // A linear scan that compares keys with NodeKey.AreEqual instead of using the dictionary's
        // own key lookup.
        return _notifiers.Any(Predicate);
    }

    public bool HasListeners(NodeKey context)
    {
        return _outboundSubscriptions.ContainsKey(context);
    }

    public IEnumerable<ISubscriptionListener> GetListeners(NodeKey context)
    {
        return _monitoredItems[context];
    }

    public IEnumerable<ISubscriptionListener> GetListenersForNode(NodeId nodeId)
    {
        var list = new List<ISubscriptionListener>();
        // Matches on the node id behind each key, so listeners under several keys for one node are
        // merged into one list.
        foreach (var item in _monitoredItems)
            if (item.Key.GetNode().NodeId == nodeId)
            {
                list.AddRange(item.Value);
            }

        return list;
    }

    public ISubscriptionSource GetSubscriptionState(NodeKey context)
    {
        // Unlike GetState, this leaves the entry in place and reports a missing key as a
        // StatusException.
        if (!_outboundSubscriptions.ContainsKey(context))
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.OutboundSubscriptionNotFound, StatusType.Error, false), "ISubscriptionSource not found.");
        return _outboundSubscriptions[context];
    }
}

using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

public class SubscriptionRegistry : ISubscriptionManager2
{
    private readonly IDictionary<DataTarget, IList<ISubscriptionListener>> _monitoredItems;
    private readonly IDictionary<SubscriptionId, DataTarget> _monitoredItemsLookup;
    private readonly IDictionary<DataTarget, IList<EventItem>> _notifiers;
    private readonly IDictionary<DataTarget, OutboundSubscription> _outboundSubscriptions;

    public SubscriptionRegistry()
    {
        _monitoredItems = new Dictionary<DataTarget, IList<ISubscriptionListener>>();
        _monitoredItemsLookup = new Dictionary<SubscriptionId, DataTarget>();
        _outboundSubscriptions = new Dictionary<DataTarget, OutboundSubscription>();
        _notifiers = new Dictionary<DataTarget, IList<EventItem>>();
    }

    public void AddListener(DataTarget register, ISubscriptionListener item)
    {
        if (!_monitoredItems.ContainsKey(register)) _monitoredItems.Add(register, new List<ISubscriptionListener>());
        _monitoredItems[register].Add(item);
        // Dictionary.Add throws on a duplicate subscription id, so each subscription can be
        // registered under only one target.
        _monitoredItemsLookup.Add(item.Subscription().Id(), register);
    }

    public void RemoveSubscription(SubscriptionId id)
    {
        var entry = new {Id = id};
        // Throws KeyNotFoundException when the id was never added or has already been removed.
        var context = _monitoredItemsLookup[entry.Id];
        // The index is found before anything is removed, so the lookup entry and the listener
        // entry leave together.
        var index = _monitoredItems[context].ToList().FindIndex(i => i.Subscription().Id() == entry.Id);
        _monitoredItemsLookup.Remove(entry.Id);
        _monitoredItems[context].RemoveAt(index);
        // Empty lists are dropped so the target stops appearing in GetListenersForNode and
        // GetListeners throws for it.
        if (_monitoredItems[context].Count == 0) _monitoredItems.Remove(context);
    }

    public void SetState(DataTarget context, OutboundSubscription value)
    {
        if (!_outboundSubscriptions.ContainsKey(context)) _outboundSubscriptions.Add(context, new OutboundSubscription());
        _outboundSubscriptions[context] = value;
    }

    /// <summary>
    /// Reading takes the state away. A second call for the same target throws KeyNotFoundException.
    /// </summary>
    public OutboundSubscription GetState(DataTarget context)
    {
        var downLoad = _outboundSubscriptions[context];
        _outboundSubscriptions.Remove(context);
        return downLoad;
    }

    public bool TryGetSubscription(SubscriptionId id, out DataTarget context)
    {
        return _monitoredItemsLookup.TryGetValue(id, out context);
    }

    /// <summary>
    /// Returns default(DataTarget) when the id is unknown instead of throwing.
    /// </summary>
    public DataTarget GetSubscription(SubscriptionId id)
    {
        DataTarget context;
        TryGetSubscription(id, out context);
        return context;
    }

    public void AddItem(DataTarget register, EventItem item)
    {
        if (!_notifiers.ContainsKey(register)) _notifiers.Add(register, new List<EventItem>());
        _notifiers[register].Add(item);
    }

    /// <summary>
    /// Items are handed out once because the stored list is removed. An unknown target yields a new
    /// empty list.
    /// </summary>
    public IEnumerable<EventItem> GetItems(DataTarget context)
    {
        IEnumerable<EventItem> notifiers = new List<EventItem>();
        if (_notifiers.ContainsKey(context)) notifiers = _notifiers[context];
        _notifiers.Remove(context);
        return notifiers;
    }

    public bool HasItems(DataTarget context)
    {
        bool Predicate(KeyValuePair<DataTarget, IList<EventItem>> item)
        {
            return item.Key == context;
        }

        return _notifiers.Any(Predicate);
    }

    public bool HasListeners(DataTarget context)
    {
        return _outboundSubscriptions.ContainsKey(context);
    }

    /// <summary>
    /// Throws KeyNotFoundException for a target that has no listeners left.
    /// </summary>
    public IEnumerable<ISubscriptionListener> GetListeners(DataTarget context)
    {
        return _monitoredItems[context];
    }

    /// <summary>
    /// Gathers the listeners of every target whose server handle names this node, so several
    /// targets can contribute.
    /// </summary>
    public IEnumerable<ISubscriptionListener> GetListenersForNode(NodeId nodeId)
    {
        var list = new List<ISubscriptionListener>();
        foreach (var item in _monitoredItems)
            if (item.Key.ServerHandle().NodeId() == nodeId)
            {
                list.AddRange(item.Value);
            }

        return list;
    }

    /// <summary>
    /// Unlike GetState, this leaves the state in place and reports a missing target as a
    /// StatusException.
    /// </summary>
    public OutboundSubscription GetSubscriptionState(DataTarget context)
    {
        if (!_outboundSubscriptions.ContainsKey(context))
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.OutboundSubscriptionNotFound, StatusType.Error, false), "OutboundSubscription not found.");
        return _outboundSubscriptions[context];
    }
}

using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;

/// <summary>
/// This class keeps track of which subscriptions are requesting which reference 
/// identifiers. It calculates which identifiers are closed and should be 
/// unsubscribed.
/// </summary>
public class SubscriptionIndex : ISubscriptionRegistry
{
    /// <summary>
    /// These item type values select the cross-type matching rules in FilterItems.
    /// </summary>
    private const ItemTypeEnum ReferencedItemType = ItemTypeEnum.Variable;
    private const ItemTypeEnum IdedValueItemType = ItemTypeEnum.Bit;

    private readonly IDictionary<ItemIdentity, IList<ISubscriptionHandle>> _subscriptionIndexer;
    private readonly IDictionary<ItemIdentity, IList<ItemIdentity>> mappingSubItemtoItemIndex;

    /// <summary>
    /// The constructor
    /// </summary>
    public SubscriptionIndex()
    {
        _subscriptionIndexer = new Dictionary<ItemIdentity, IList<ISubscriptionHandle>>();
        mappingSubItemtoItemIndex = new Dictionary<ItemIdentity, IList<ItemIdentity>>();
    }

    /// <summary>
    /// Adds the subscription tracking meta data to the indexer.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void Register(ItemIdentity key, ISubscriptionHandle value)
    {
        lock (_subscriptionIndexer)
        {
            if (!_subscriptionIndexer.ContainsKey(key)) 
            {
                _subscriptionIndexer.Add(key, new List<ISubscriptionHandle>());
            }
            // Several handles may share one key. The same handle is appended again if it is
            // registered twice.
            _subscriptionIndexer[key].Add(value);
        }
        
    }

    /// <summary>
    /// Links the given references to an actively subscribed reference.
    /// </summary>
    /// <param name="getPath">
    /// Given references that should be linked to the subscribed reference.
    /// </param>
    /// <param name="subscriptionPath">
    /// Given subscribed reference the given references are linked to.
    /// </param>
    /// <returns>
    /// The references that were not linked to any subscribed reference before.
    /// Empty when the subscribed reference is not registered.
    /// </returns>
    public IEnumerable<IdedValueItemReferenceIdentifier> SelectReferences(IEnumerable<ItemIdentity> getPath, ItemIdentity subscriptionPath)
    {
        // Create output.
        var passiveResults = new List<IdedValueItemReferenceIdentifier>();

        // The registration check holds only _subscriptionIndexer and releases it before locking
        // the mapping, so the two locks are never held together here.
        bool isSubscribed;
        lock (_subscriptionIndexer)
        {
            isSubscribed = _subscriptionIndexer.ContainsKey(subscriptionPath);
        }
        if (!isSubscribed) return passiveResults;

        // Start locking on the index because we are going to modify it.
        lock (mappingSubItemtoItemIndex)
        {
            foreach (var i in getPath)
            {
                // Add it to the mapping.
                if (!mappingSubItemtoItemIndex.ContainsKey(i))
                {
                    // Add a new non-exising element.
                    mappingSubItemtoItemIndex.Add(i, new List<ItemIdentity>() { subscriptionPath });

                    // An item is returned only the first time it is linked. An explicit cast is
                    // used, so an identifier of another type throws.
                    passiveResults.Add((IdedValueItemReferenceIdentifier)i.Reference);
                }
                else if (mappingSubItemtoItemIndex[i].SingleOrDefault(x => x == subscriptionPath) == null)
                {
                    // Add a new reference to an existing element.
                    mappingSubItemtoItemIndex[i].Add(subscriptionPath);
                }
            }
        }
        return passiveResults;
    }

    public bool IsRegistered(ItemIdentity key) 
    {
        lock (_subscriptionIndexer)
        {
            return _subscriptionIndexer.ContainsKey(key);
        }
    }

    /// <summary>
    /// Removes the first subscription with the given id and gets the items that
    /// are no longer linked to any subscribed item.
    /// </summary>
    /// <param name="subscriptionId">
    /// The id of the subscription to remove.
    /// </param>
    /// <param name="removedActiveItems">
    /// The items that became unlinked when the subscribed item was removed.
    /// </param>
    /// <returns>
    /// The removed subscription. Returns null if none has the given id.
    /// </returns>
    public ISubscriptionHandle TryGetSubscription(SubscriptionId subscriptionId, out IEnumerable<ItemIdentity> removedActiveItems)
    {
        ISubscriptionHandle result = null;
        // This stays empty when no handle matches or when other handles still share the key.
        removedActiveItems = new List<ItemIdentity>();
        lock (_subscriptionIndexer)
        {
            // The keys are copied because a key may be removed inside the loop, and a live key
            // collection cannot be enumerated while the dictionary changes.
            var keys = _subscriptionIndexer.Keys.ToList();
            foreach (var item in keys)
            {
                var found = _subscriptionIndexer[item].FirstOrDefault(x => x.Callback().GetSubscriptionId() == subscriptionId);
                if (found == null) continue;

                result = found;
                // Only when the last handle goes is the key removed, along with its links to
                // supporting items. With two handles on one key, removing one leaves the key and
                // its links in place.
                if (_subscriptionIndexer[item].Count() == 1)
                {
                    _subscriptionIndexer.Remove(item);
                    // This runs while _subscriptionIndexer is still locked, so the lock order is
                    // _subscriptionIndexer first, then mappingSubItemtoItemIndex. SelectReferences
                    // never holds both at once, so the two methods cannot lock in opposite orders.
                    removedActiveItems = DetermineActiveReferenceIdentifiers(item);
                }
                else
                {
                    _subscriptionIndexer[item].Remove(found);
                }
                // Only the first matching handle is removed, even if another key holds a handle
                // with the same id.
                break;
            }
        }
        return result;

    }

    public IEnumerable<ItemIdentity> FilterItems(IEnumerable<ItemIdentity> remaining)
    {
        var results = new List<ItemIdentity>();
        lock(mappingSubItemtoItemIndex)
        {
            foreach (var item in remaining)
            {
                foreach (var entry in mappingSubItemtoItemIndex)
                {
                    // Entries whose workspace differs from the requested item's are skipped before any
                    // cast.
                    if (!entry.Key.Workspace.Equals(item.Workspace)) continue;

                    // These are explicit casts, so an identifier that is not a
                    // DdItemReferenceIdentifier throws InvalidCastException.
                    var keyItem = (DdItemReferenceIdentifier)entry.Key.Reference;
                    var requestedItem = (DdItemReferenceIdentifier)item.Reference;

                    // A requested item and a stored key of the two special item types match across
                    // types. The identifier of type IdedValueItemType is expanded to its full
                    // reference before the value access keys are compared. This is checked in both
                    // directions.
                    if (requestedItem.ResolvedItemType == ReferencedItemType && keyItem.ResolvedItemType == IdedValueItemType)
                    {
                        var idedKey = entry.Key.Reference as IdedValueItemReferenceIdentifier;
                        if (idedKey != null && ((DdItemReferenceIdentifier)idedKey.ToFullReferenceIdentifier()).ValueAccessKeyEquals(requestedItem))
                        {
                            results.AddRange(mappingSubItemtoItemIndex[entry.Key]);
                        }
                    }
                    else if (requestedItem.ResolvedItemType == IdedValueItemType && keyItem.ResolvedItemType == ReferencedItemType)
                    {
                        var idedItem = item.Reference as IdedValueItemReferenceIdentifier;
                        if (idedItem != null && ((DdItemReferenceIdentifier)idedItem.ToFullReferenceIdentifier()).ValueAccessKeyEquals(keyItem))
                        {
                            results.AddRange(mappingSubItemtoItemIndex[entry.Key]);
                        }
                    }
                    else if (keyItem.ResolvedItemType == requestedItem.ResolvedItemType && keyItem.ValueAccessKeyEquals(requestedItem))
                    {
                        results.AddRange(mappingSubItemtoItemIndex[entry.Key]);
                    }
                }
            }
        }
        
        // The same subscription path can be collected from several matching entries or requested
        // items, so duplicates are removed here.
        return results.Distinct().ToList();
    }

    public IEnumerable<ISubscriptionHandle> GetHandles(IEnumerable<ItemIdentity> remaining)
    {
        var results = new List<ISubscriptionHandle>();
        lock (_subscriptionIndexer)
        {
            foreach (var item in remaining)
            {
                // Keys that are not registered are skipped. A handle is returned once for each
                // requested key that holds it.
                if (_subscriptionIndexer.ContainsKey(item))
                {
                    results.AddRange(_subscriptionIndexer[item]);
                }
            }
        }
        return results;
    }

    // Given supplied reference identifiers, it unlinks them from the given
    // subscribed reference. Returns the locations that are no longer linked.
    public List<ItemIdentity> CollectItems(IEnumerable<ItemIdentity> path, ItemIdentity subscriptionPath)
    {
        var results = new List<ItemIdentity>();
        lock (mappingSubItemtoItemIndex)
        {
            foreach (var ri in path)
            {
                if (!mappingSubItemtoItemIndex.ContainsKey(ri)) continue;

                // Each branch below changes the list or the dictionary. The break right after it
                // stops the enumerator from being used again on a changed collection.
                foreach (var link in mappingSubItemtoItemIndex[ri])
                {
                    if (link == subscriptionPath)
                    {
                        // When subscriptionPath is the only remaining link, the whole entry is
                        // dropped and the item is reported as unlinked.
                        if (mappingSubItemtoItemIndex[ri].Count == 1)
                        {
                            mappingSubItemtoItemIndex.Remove(ri);
                            results.Add(ri);
                        }
                        else
                        {
                            mappingSubItemtoItemIndex[ri].Remove(subscriptionPath);
                        }
                        break;
                    }
                }
            }
        }
        return results;
    }

    /// <summary>
    /// This only reports whether the key has links. It leaves both indexes unchanged.
    /// </summary>
    public bool Unregister(ItemIdentity key)
    {
        lock (mappingSubItemtoItemIndex)
        {
            return mappingSubItemtoItemIndex.ContainsKey(key);
        }
    }

    // Unlinks the given subscribed reference from every linked item.
    // Returns the items that are no longer linked to any subscribed reference.
    private List<ItemIdentity> DetermineActiveReferenceIdentifiers(ItemIdentity subscriptionPath)
    {
        var leftOvers = new List<ItemIdentity>();
        lock (mappingSubItemtoItemIndex)
        {
            // The keys are copied because entries are removed inside the loop.
            var keys = mappingSubItemtoItemIndex.Keys.ToList();
            foreach (var item in keys)
            {
                var link = mappingSubItemtoItemIndex[item].FirstOrDefault(x => x == subscriptionPath);
                if (link != null)
                {
                    if (mappingSubItemtoItemIndex[item].Count() == 1)
                    {
                        mappingSubItemtoItemIndex.Remove(item);
                        leftOvers.Add(item);
                    }
                    else
                    {
                        mappingSubItemtoItemIndex[item].Remove(link);
                    }
                }
            }
        }
        return leftOvers;
    }
}

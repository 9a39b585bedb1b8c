/*
 * Keeps, for each SystemId, an IReferenceEditor of parameters flagged for bulk transfer, and tells
 * registered callbacks when that set changes. ReadAttributesAndCache reads a variable's type, size
 * and default value from the configuration manager and adds the parameter to the system's editor,
 * creating the editor on first use. SetParameterValues sends a snapshot of that editor to
 * IBulkEditDataSourceAccess and removes the entries reported as written. Cache changes then invoke
 * three kinds of callback: one registration per system, and "modified" and "marked" subscriptions
 * keyed by reference string and SubscriptionId. Each collection has its own lock, and handlers run
 * with no lock held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// No shown method holds two of its locks at once: cacheLock guards caches, and each subscription
/// dictionary is locked on itself. A method such as ReadAttributesAndCache therefore changes the
/// cache, releases cacheLock, and only then looks up and notifies subscribers. Subscribers can see
/// the new cache state, but they are not notified atomically with the change.
/// </summary>
public class BulkEditCache : ISystemReferenceService
{
    private readonly ILogger logger;
    private readonly IBulkEditDataSourceAccess dataSourceAccess;
    /// <summary>
    /// Holds at most one registration per SystemId, because RegisterNode replaces any earlier entry
    /// for the same system.
    /// </summary>
    private readonly Dictionary<SystemId, CallbackHolderStatus> registeredNodes;
    /// <summary>
    /// Outer key is GetKey(reference) and inner key is the subscriber's SubscriptionId. An outer
    /// entry is removed as soon as its inner dictionary becomes empty.
    /// </summary>
    private readonly Dictionary<string, Dictionary<SubscriptionId, CallbackHolder>> modifiedSubscriptions;
    /// <summary>
    /// Has the same shape and empty-entry rule as modifiedSubscriptions, but is used for the
    /// "marked" callbacks.
    /// </summary>
    private readonly Dictionary<string, Dictionary<SubscriptionId, CallbackHolder>> markedSubscriptions;
    /// <summary>
    /// Entries are created lazily in ReadAttributesAndCache. They are removed by
    /// NotifySubscribersForSystem, or by RemoveTransferredReferences once the editor holds no
    /// references.
    /// </summary>
    private readonly Dictionary<SystemId, IReferenceEditor> caches = new Dictionary<SystemId, IReferenceEditor>();
    /// <summary>
    /// Guards every read and write of caches and of the IReferenceEditor instances taken from it.
    /// </summary>
    private readonly object cacheLock = new object();

    public BulkEditCache(IBulkEditDataSourceAccess dataSourceAccess, ILogger logger)
    {
        this.dataSourceAccess = dataSourceAccess;
        this.logger = logger;
        this.registeredNodes = new Dictionary<SystemId, CallbackHolderStatus>();
        this.modifiedSubscriptions = new Dictionary<string, Dictionary<SubscriptionId, CallbackHolder>>();
        this.markedSubscriptions = new Dictionary<string, Dictionary<SubscriptionId, CallbackHolder>>();
    }

    /// <summary>
    /// Returns the same dictionary instance that the other methods change under cacheLock, not a
    /// copy.
    /// </summary>
    public Dictionary<SystemId, IReferenceEditor> GetCaches()
    {
        return this.caches;
    }

    /// <summary>
    /// Returns false when the system has no cache, and logs that case at Error level rather than
    /// throwing. Otherwise it asks the editor whether the bit-stripped reference should be
    /// transferred.
    /// </summary>
    public bool HasValueForReference(SystemId systemId, Reference reference)
    {
        IReferenceEditor cache;
        Reference strippedReference = this.StripBit(reference);
        bool hasValue = false;
        lock (this.cacheLock)
        {
            if (!this.caches.TryGetValue(systemId, out cache) || cache == null)
            {
                LogEntry entry = new LogEntry(string.Format("Unable to find the requested Value for Reference {0} from Cache... SystemId {1}", strippedReference.Identifier, systemId), new List<string>() {"General", "Information Model", "BulkEdit"}, null, TraceEventType.Error);
                this.logger.Log(entry);
            }
            else
            {
                hasValue = cache.ShouldTransfer(strippedReference);
            }
        }

        return hasValue;
    }

    /// <summary>
    /// The first matching reference type decides which "without bit" form is returned. Any other
    /// kind of reference is returned unchanged, so lookups for bit-level and whole-parameter
    /// references land on the same cache entry.
    /// </summary>
    private Reference StripBit(Reference reference)
    {
        if (reference is ParameterReference)
        {
            return ((ParameterReference) reference).GetParameterReferenceWithoutBit();
        }

        if (reference is MemberReference)
        {
            return ((MemberReference) reference).GetMemberReferenceWithoutBit();
        }

        if (reference is ItemReference)
        {
            return ((ItemReference) reference).GetItemReferenceWithoutBit();
        }

        return reference;
    }

    /// <summary>
    /// The subscription dictionaries are keyed by the reference's ToString() text. Two references
    /// therefore share subscribers exactly when they format to the same string.
    /// </summary>
    private string GetKey(Reference reference)
    {
        return reference.ToString();
    }

    /// <summary>
    /// Returns an empty dictionary, not null, when the system has no cache. SetParameterValues then
    /// passes that empty set to the data source unchanged.
    /// </summary>
    public Dictionary<string, TransferParameterContainer> GetTransferParameters(SystemId systemId)
    {
        IReferenceEditor cache;
        Dictionary<string, TransferParameterContainer> parameters = new Dictionary<string, TransferParameterContainer>();
        lock (this.cacheLock)
        {
            if (!this.caches.TryGetValue(systemId, out cache) || cache == null)
            {
                LogEntry entry = new LogEntry(string.Format("Unable to find the parameters from the Cache for SystemId {0}...", systemId), new List<string>() {"General", "Information Model", "BulkEdit"}, null, TraceEventType.Information);
                this.logger.Log(entry);
            }
            else
            {
                parameters = cache.Snapshot();
            }
        }

        return parameters;
    }

    /// <summary>
    /// Returns an empty list when the system has no cache; otherwise it returns whatever the
    /// editor's GetReferences yields.
    /// </summary>
    public IEnumerable<Reference> GetModifiedReferences(SystemId systemId)
    {
        IReferenceEditor cache;
        List<Reference> references = new List<Reference>();
        lock (this.cacheLock)
        {
            if (!this.caches.TryGetValue(systemId, out cache) || cache == null)
            {
                LogEntry entry = new LogEntry(string.Format("Unable to find the Modified parameters for BulkEdit from the Cache for SystemId {0}...", systemId), new List<string>() {"General", "Information Model", "BulkEdit"}, null, TraceEventType.Information);
                this.logger.Log(entry);
            }
            else
            {
                references = cache.GetReferences();
            }
        }

        return references;
    }

    /// <summary>
    /// The bit is stripped first, so the cache entry and the subscription lookups below both use
    /// the whole-parameter reference. Any attribute failure throws StatusException before the cache
    /// is touched, which means a failed read leaves the cache and subscribers unchanged.
    /// </summary>
    public void ReadAttributesAndCache(IConfigurationReferenceNode node, bool shouldTransfer, CallContext callContext)
    {
        Reference reference = this.StripBit(node.ConfigurationReference);
        List<AttributeSpecifier> specifiers = new List<AttributeSpecifier>()
                                              {new AttributeSpecifier(AttributeNameEnum.VariableType), new AttributeSpecifier(AttributeNameEnum.VariableSize), new AttributeSpecifier(AttributeNameEnum.DefaultValue)};
        GetAttributesSpecifier specifier = new GetAttributesSpecifier(reference.Identifier, node.WorkspaceHandle, specifiers, callContext);
        // EndGetAttributes is called straight after BeginGetAttributes and the callback does
        // nothing. The attributes are therefore consumed in this same call rather than in the
        // callback.
        IAsyncResult asyncResult = node.ConfigurationManager.BeginGetAttributes(specifier, ignored => { }, null);
        GetAttributesResult attributesResult = node.ConfigurationManager.EndGetAttributes(asyncResult);
        if (!attributesResult.Status.IsSuccessful)
        {
            throw new StatusException(attributesResult.Status, string.Format("Bad status attempting to BeginGetAttributes: Items reference for Node {0}, with status {1}", ((INode) node).BrowseName, attributesResult.Status));
        }

        // First throws InvalidOperationException if the result set lacks the requested attribute.
        // This applies to each of the three lookups, not only the VariableType one.
        AttributeResult typeResult = attributesResult.AttributeResults.First(result => result.AttributeName == AttributeNameEnum.VariableType);
        if (!typeResult.Status.IsSuccessful)
        {
            throw new StatusException(typeResult.Status, string.Format("Bad status attempting to get Variable Type: Items reference for Node {0}, with status {1}", ((INode) node).BrowseName, attributesResult.Status));
        }

        AttributeResult sizeResult = attributesResult.AttributeResults.First(result => result.AttributeName == AttributeNameEnum.VariableSize);
        if (!sizeResult.Status.IsSuccessful)
        {
            throw new StatusException(sizeResult.Status, string.Format("Bad status attempting to get Variable Size: Items reference for Node {0}, with status {1}", ((INode) node).BrowseName, attributesResult.Status));
        }

        AttributeResult defaultResult = attributesResult.AttributeResults.First(result => result.AttributeName == AttributeNameEnum.DefaultValue);
        if (!defaultResult.Status.IsSuccessful)
        {
            throw new StatusException(defaultResult.Status, string.Format("Bad status attempting to get Default Value: Items reference for Node {0}, with status {1}", ((INode) node).BrowseName, attributesResult.Status));
        }

        // The item behind the reference must be a Variable, because its Name is stored alongside
        // the cached parameter. Any other item type is reported as BadIdTypeMismatched.
        Velledex.CCS.Configuration.Interfaces.Items.DDItem.Variable variable = reference.DdItem as Velledex.CCS.Configuration.Interfaces.Items.DDItem.Variable;
        if (variable == null)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.BadIdTypeMismatched, StatusType.Error, false), string.Format("Invalid type attempting to cast {0} to Variable : Items reference for Node {1}", reference.DdItem.GetType(), ((INode) node).BrowseName));
        }

        // Convert.ToUInt16 throws OverflowException for a size outside 0 to 65535; for example,
        // 70000 fails here.
        ParameterTypeAndSize typeAndSize = new ParameterTypeAndSize((VariableTypeEnum) typeResult.Value, Convert.ToUInt16(sizeResult.Value));
        lock (this.cacheLock)
        {
            IReferenceEditor cache;
            // On the first parameter for a system, a new TransferParameterRegistry is created and
            // filled before being added to caches. Both branches run under cacheLock, so readers
            // never see the new registry half-filled.
            if (!this.caches.TryGetValue(node.AccessControlNode.SystemId, out cache) || cache == null)
            {
                LogEntry entry = new LogEntry(string.Format("Parameter {0} is not yet cached....", reference.Identifier), new List<string>() {"General", "Information Model", "BulkEdit"}, null, TraceEventType.Information);
                this.logger.Log(entry);
                cache = new TransferParameterRegistry(node.AccessControlNode.SystemId);
                cache.TryAdd(reference, shouldTransfer, typeAndSize, (DefaultValue) defaultResult.Value, ((Velledex.CCS.Configuration.Interfaces.Items.DDItem.IdedItem) variable).Name);
                this.caches.Add(node.AccessControlNode.SystemId, cache);
            }
            else
            {
                cache.TryAdd(reference, shouldTransfer, typeAndSize, (DefaultValue) defaultResult.Value, ((Velledex.CCS.Configuration.Interfaces.Items.DDItem.IdedItem) variable).Name);
            }
        }

        // After the cache change, three notifications follow in order: the system's registration,
        // then modified subscribers, then marked subscribers for this reference. Each lookup
        // releases its lock before the handlers run.
        CallbackHolderStatus registration;
        bool isRegistered;
        lock (this.registeredNodes)
        {
            isRegistered = this.registeredNodes.TryGetValue(node.AccessControlNode.SystemId, out registration);
        }

        if (isRegistered && registration != null)
        {
            this.NotifyRegisteredNode(registration);
        }

        Dictionary<SubscriptionId, CallbackHolder> modified;
        bool hasModified;
        lock (this.modifiedSubscriptions)
        {
            // The key is built from the stripped reference. It only matches subscriptions whose
            // own reference formats to the same string.
            hasModified = this.modifiedSubscriptions.TryGetValue(this.GetKey(reference), out modified);
        }

        if (hasModified && modified != null)
        {
            this.NotifyModifiedSubscribers(modified);
        }

        List<CallbackHolder> marked;
        bool hasMarked;
        lock (this.markedSubscriptions)
        {
            // The marked holders are copied to a list under the lock, so handlers can subscribe or
            // unsubscribe while the list is being notified.
            Dictionary<SubscriptionId, CallbackHolder> markedById;
            hasMarked = this.markedSubscriptions.TryGetValue(this.GetKey(reference), out markedById);
            if (markedById != null)
            {
                marked = markedById.Values.ToList();
            }
            else
            {
                marked = null;
            }
        }

        if (hasMarked && marked != null)
        {
            this.NotifyMarkedSubscribers(marked);
        }
    }

    /// <summary>
    /// Returns null in two cases: when the system has no cache, or when the stripped reference is
    /// not in it. Otherwise it returns a new ReferenceSetting carrying the editor's ShouldTransfer
    /// flag.
    /// </summary>
    public IReferenceHolder GetReferenceValue(SystemId systemId, Reference reference)
    {
        IReferenceEditor cache;
        Reference strippedReference = this.StripBit(reference);
        IReferenceHolder setting = null;
        lock (this.cacheLock)
        {
            if (!this.caches.TryGetValue(systemId, out cache) || cache == null)
            {
                LogEntry entry = new LogEntry(string.Format("Unable to reference [{0}] because we are unable to find the cache for SystemId {1}...", strippedReference.Identifier, systemId), new List<string>() {"General", "Information Model", "BulkEdit"}, null, TraceEventType.Information);
                this.logger.Log(entry);
            }
            else if (cache.Contains(strippedReference))
            {
                bool shouldTransfer = cache.ShouldTransfer(strippedReference);
                setting = new ReferenceSetting(strippedReference, shouldTransfer);
            }
        }

        return setting;
    }

    /// <summary>
    /// Empties and drops the whole cache for the system, then notifies the registration and every
    /// modified or marked subscriber of each parameter that was cached. The return value is true
    /// only when a cache entry was removed. The registration is still notified when there was no
    /// cache, but subscribers are not.
    /// </summary>
    public bool NotifySubscribersForSystem(SystemId systemId)
    {
        bool removed = false;
        Dictionary<string, TransferParameterContainer> parameters = null;
        lock (this.cacheLock)
        {
            IReferenceEditor cache;
            if (this.caches.TryGetValue(systemId, out cache) && cache != null)
            {
                parameters = cache.Snapshot();
                // The snapshot is taken before ClearAll, so the loop below still knows which
                // parameters to notify for.
                cache.ClearAll();
                removed = this.caches.Remove(cache.SystemId);
            }
        }

        CallbackHolderStatus registration;
        bool isRegistered;
        lock (this.registeredNodes)
        {
            isRegistered = this.registeredNodes.TryGetValue(systemId, out registration);
        }

        if (isRegistered && registration != null)
        {
            this.NotifyRegisteredNode(registration);
        }

        if (parameters == null)
        {
            return removed;
        }

        foreach (var parameter in parameters)
        {
            KeyValuePair<string, Dictionary<SubscriptionId, CallbackHolder>> modifiedEntry;
            lock (this.modifiedSubscriptions)
            {
                // FirstOrDefault scans every key with string equality. When no key matches it
                // yields a default pair whose Key and Value are null, which is why both are
                // checked below.
                modifiedEntry = this.modifiedSubscriptions.FirstOrDefault(entry => entry.Key == parameter.Key);
            }

            if (modifiedEntry.Key != null && modifiedEntry.Value != null)
            {
                this.NotifyModifiedSubscribers(modifiedEntry.Value);
            }

            List<CallbackHolder> marked;
            lock (this.markedSubscriptions)
            {
                var markedEntry = this.markedSubscriptions.FirstOrDefault(entry => entry.Key == parameter.Key);
                if (markedEntry.Value != null)
                {
                    marked = markedEntry.Value.Values.ToList();
                }
                else
                {
                    marked = null;
                }
            }

            if (marked != null)
            {
                this.NotifyMarkedSubscribers(marked);
            }
        }

        return removed;
    }

    /// <summary>
    /// Removes the given references from the system's editor and returns the editor's per-key
    /// removal results, or an empty dictionary if the system has no cache. Subscribers are notified
    /// for every parameter in the snapshot taken before removal, not only for the removed ones.
    /// </summary>
    private Dictionary<string, bool> RemoveTransferredReferences(SystemId systemId, List<Reference> references)
    {
        Dictionary<string, bool> removedReferences = new Dictionary<string, bool>();
        Dictionary<string, TransferParameterContainer> parameters = null;
        lock (this.cacheLock)
        {
            IReferenceEditor cache;
            if (this.caches.TryGetValue(systemId, out cache) && cache != null)
            {
                parameters = cache.Snapshot();
                removedReferences = cache.RemoveRange(references);
                // The cache entry is dropped only once the editor holds no references. A partial
                // removal keeps the editor for later transfers.
                if (!cache.GetReferences().Any())
                {
                    this.caches.Remove(cache.SystemId);
                }
            }
        }

        CallbackHolderStatus registration;
        bool isRegistered;
        lock (this.registeredNodes)
        {
            isRegistered = this.registeredNodes.TryGetValue(systemId, out registration);
        }

        if (isRegistered && registration != null)
        {
            this.NotifyRegisteredNode(registration);
        }

        if (parameters == null)
        {
            return removedReferences;
        }

        // This loop matches snapshot keys against the subscription keys and notifies in the same
        // way as NotifySubscribersForSystem.
        foreach (var parameter in parameters)
        {
            KeyValuePair<string, Dictionary<SubscriptionId, CallbackHolder>> modifiedEntry;
            lock (this.modifiedSubscriptions)
            {
                modifiedEntry = this.modifiedSubscriptions.FirstOrDefault(entry => entry.Key == parameter.Key);
            }

            if (modifiedEntry.Key != null && modifiedEntry.Value != null)
            {
                this.NotifyModifiedSubscribers(modifiedEntry.Value);
            }

            List<CallbackHolder> marked;
            lock (this.markedSubscriptions)
            {
                var markedEntry = this.markedSubscriptions.FirstOrDefault(entry => entry.Key == parameter.Key);
                if (markedEntry.Value != null)
                {
                    marked = markedEntry.Value.Values.ToList();
                }
                else
                {
                    marked = null;
                }
            }

            if (marked != null)
            {
                this.NotifyMarkedSubscribers(marked);
            }
        }

        return removedReferences;
    }

    /// <summary>
    /// Returns false when SetValues yields null. Otherwise it returns true only when every key was
    /// written and every written reference was removed. For example, results {A:true, B:false}
    /// remove only A and return false. Empty results return true, because TrueForAll is true on an
    /// empty list.
    /// </summary>
    public bool SetParameterValues(SystemId systemId)
    {
        bool succeeded = false;
        Dictionary<string, TransferParameterContainer> parameters = this.GetTransferParameters(systemId);
        Dictionary<string, bool> results = this.dataSourceAccess.SetValues(systemId, parameters);
        if (results == null)
        {
            return succeeded;
        }

        // Only keys reported true are treated as transferred; failed parameters stay cached for a
        // later attempt.
        Dictionary<string, bool> transferred = results.Where(result => result.Value).ToDictionary(result => result.Key, result => result.Value);
        List<Reference> references = new List<Reference>();
        foreach (string key in transferred.Keys)
        {
            // Each key reported true must be a key of the snapshot sent to SetValues, otherwise
            // this indexer throws KeyNotFoundException.
            references.Add(parameters[key].Reference);
        }

        Dictionary<string, bool> removed = new Dictionary<string, bool>();
        if (transferred.Any())
        {
            removed = this.RemoveTransferredReferences(systemId, references);
        }

        // The removal results are consulted only when all writes succeeded; any failed write makes
        // the result false regardless of removal.
        if (results.Values.ToList().TrueForAll(value => value))
        {
            succeeded = removed.Values.ToList().TrueForAll(value => value);
        }
        else
        {
            succeeded = false;
        }

        return succeeded;
    }

    /// <summary>
    /// The system is taken from the specifier's node view. The handler is invoked at once with the
    /// specifier, and the method always returns true.
    /// </summary>
    public bool RegisterNode(SubscriptionSpecifier node, Action<SubscriptionSpecifier> handler)
    {
        CallbackHolderStatus registration = new CallbackHolderStatus()
                                            {Handler = handler, Payload = node};
        lock (this.registeredNodes)
        {
            // Remove before Add replaces an existing registration for the same system instead of
            // letting Add throw on a duplicate key.
            this.registeredNodes.Remove(node.Node.View.AccessControlNode.SystemId);
            this.registeredNodes.Add(node.Node.View.AccessControlNode.SystemId, registration);
        }

        this.NotifyRegisteredNode(registration);
        return true;
    }

    /// <summary>
    /// Returns false when the system had no registration. The system's cache is left as it is.
    /// </summary>
    public bool UnregisterSystem(SystemId systemId)
    {
        bool removed;
        lock (this.registeredNodes)
        {
            removed = this.registeredNodes.Remove(systemId);
        }

        return removed;
    }

    /// <summary>
    /// After adding the subscriber, all modified subscribers of that reference are notified, not
    /// only the new one. The key comes from the reference as given and is not passed through
    /// StripBit.
    /// </summary>
    public bool SubscribeModified(ConfigurationPublishingSetup node, Action<ConfigurationPublishingSetup> handler)
    {
        CallbackHolder holder = new CallbackHolder()
                                {Handler = handler, Payload = node};
        Dictionary<SubscriptionId, CallbackHolder> subscriptions = new Dictionary<SubscriptionId, CallbackHolder>();
        Reference reference = node.ReferenceNode.ConfigurationReference;
        lock (this.modifiedSubscriptions)
        {
            // The check and the add happen under one lock, so two concurrent subscribers to a new
            // reference end up in one inner dictionary.
            string key = this.GetKey(reference);
            if (this.modifiedSubscriptions.ContainsKey(key))
            {
                subscriptions = this.modifiedSubscriptions[key];
                // Add throws ArgumentException if this SubscriptionId is already subscribed to the
                // same reference key.
                subscriptions.Add(holder.Payload.SubscriptionId, holder);
            }
            else
            {
                subscriptions.Add(holder.Payload.SubscriptionId, holder);
                this.modifiedSubscriptions.Add(key, subscriptions);
            }
        }

        this.NotifyModifiedSubscribers(subscriptions);
        return true;
    }

    /// <summary>
    /// Returns false when either the reference key or the SubscriptionId is unknown.
    /// </summary>
    public bool UnsubscribeModified(IConfigurationReferenceNode node, SubscriptionId subscriptionId)
    {
        bool removed = false;
        Reference reference = node.ConfigurationReference;
        Dictionary<SubscriptionId, CallbackHolder> subscriptions = null;
        lock (this.modifiedSubscriptions)
        {
            this.modifiedSubscriptions.TryGetValue(this.GetKey(reference), out subscriptions);
            if (subscriptions != null)
            {
                removed = subscriptions.Remove(subscriptionId);
                // An emptied inner dictionary is removed, so notification checks on this key fail
                // from here on.
                if (subscriptions.Count == 0)
                {
                    this.modifiedSubscriptions.Remove(this.GetKey(reference));
                }
            }
        }

        return removed;
    }

    /// <summary>
    /// Same rules as SubscribeModified.
    /// </summary>
    public bool SubscribeMarked(ConfigurationPublishingSetup node, Action<ConfigurationPublishingSetup> handler)
    {
        CallbackHolder holder = new CallbackHolder() {Handler = handler, Payload = node};
        List<CallbackHolder> holders;
        Dictionary<SubscriptionId, CallbackHolder> subscriptions;
        lock (this.markedSubscriptions)
        {
            Reference reference = node.ReferenceNode.ConfigurationReference;
            string key = this.GetKey(reference);
            if (this.markedSubscriptions.ContainsKey(key))
            {
                subscriptions = this.markedSubscriptions[key];
                subscriptions.Add(holder.Payload.SubscriptionId, holder);
            }
            else
            {
                subscriptions = new Dictionary<SubscriptionId, CallbackHolder>() {{holder.Payload.SubscriptionId, holder}};
                this.markedSubscriptions.Add(key, subscriptions);
            }

            // The holders are copied to a list inside the lock, before any handler runs.
            holders = subscriptions.Values.ToList();
        }

        this.NotifyMarkedSubscribers(holders);
        return true;
    }

    public bool UnsubscribeMarked(IConfigurationReferenceNode node, SubscriptionId subscriptionId)
    {
        bool removed = false;
        Reference reference = node.ConfigurationReference;
        Dictionary<SubscriptionId, CallbackHolder> subscriptions = null;
        lock (this.markedSubscriptions)
        {
            this.markedSubscriptions.TryGetValue(this.GetKey(reference), out subscriptions);
            if (subscriptions != null)
            {
                removed = subscriptions.Remove(subscriptionId);
                if (subscriptions.Count == 0)
                {
                    this.markedSubscriptions.Remove(this.GetKey(reference));
                }
            }
        }

        return removed;
    }

    /// <summary>
    /// Re-reads the current registration for the payload's system under the lock and does nothing
    /// if that system is no longer registered. The handler that runs is therefore the one
    /// registered now, which can differ from the object passed in.
    /// </summary>
    private void NotifyRegisteredNode(CallbackHolderStatus registration)
    {
        if (registration == null)
        {
            throw new ArgumentNullException("modifiedBulkEditListSubData");
        }

        bool isRegistered;
        lock (this.registeredNodes)
        {
            // The out argument overwrites the parameter with the stored registration.
            isRegistered = this.registeredNodes.TryGetValue(registration.Payload.Node.View.AccessControlNode.SystemId, out registration);
        }

        if (!isRegistered)
        {
            return;
        }

        registration.Handler(registration.Payload);
    }

    /// <summary>
    /// After copying, each handler runs only if its reference key is still in
    /// modifiedSubscriptions. The check is on the key alone, so a holder removed after the copy
    /// still runs while other subscriptions for the same reference remain.
    /// </summary>
    private void NotifyModifiedSubscribers(Dictionary<SubscriptionId, CallbackHolder> subscriptions)
    {
        if (subscriptions == null)
        {
            throw new ArgumentNullException("isMarkedForBulkTransferSubData");
        }

        // The handlers are copied under the lock, so a subscribe or unsubscribe for the same
        // reference, from a handler or another thread, does not break the enumeration.
        KeyValuePair<SubscriptionId, CallbackHolder>[] copied;
        lock (this.modifiedSubscriptions)
        {
            copied = subscriptions.ToArray();
        }

        foreach (var subscription in copied)
        {
            Reference reference = subscription.Value.Payload.ReferenceNode.ConfigurationReference;
            bool isSubscribed;
            lock (this.modifiedSubscriptions)
            {
                isSubscribed = this.modifiedSubscriptions.ContainsKey(this.GetKey(reference));
            }

            if (!isSubscribed)
            {
                continue;
            }

            subscription.Value.Handler(subscription.Value.Payload);
        }
    }

    /// <summary>
    /// The caller passes a list copied under markedSubscriptions. Each holder runs only while its
    /// reference key is still present, a check that likewise ignores the individual SubscriptionId.
    /// </summary>
    private void NotifyMarkedSubscribers(IEnumerable<CallbackHolder> holders)
    {
        if (holders == null)
        {
            throw new ArgumentNullException("isMarkedForBulkTransferSubData");
        }

        foreach (var holder in holders)
        {
            Reference reference = holder.Payload.ReferenceNode.ConfigurationReference;
            bool isSubscribed;
            lock (this.markedSubscriptions)
            {
                isSubscribed = this.markedSubscriptions.ContainsKey(this.GetKey(reference));
            }

            if (!isSubscribed)
            {
                continue;
            }

            holder.Handler(holder.Payload);
        }
    }
}

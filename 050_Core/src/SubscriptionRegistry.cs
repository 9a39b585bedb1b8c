using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

/// <inheritdoc />
public class SubscriptionRegistry : IReferenceStore
{
    /// <summary>
    /// Adds a subscriber to the subscribers registered for a node.
    /// </summary>
    /// <param name="node">Node the subscriber is registered for.</param>
    /// <param name="subscriber">Subscriber to add.</param>
    public void AddReference(INode node, NamedItem subscriber)
    {
        // Held across the deleted check and the first registration so a node cannot be deleted
        // between the check and hooking its NodeDeleted event.
        lock (this._syncLock)
        {
            if (node.IsDeleted())
            {
                // Unhooks in case this registry subscribed earlier; removing a handler that was
                // never added has no effect.
                node.NodeDeleted -= this.NodeDeletingEvent;

                throw new StatusException(
                    new Status(
                        StatusCodes.InformationModelStatus.DataUnavailable,
                        StatusType.Bad,
                        false),
                    $"Node already deleted: {node.BrowseName}");
            }

            // Get subscribers assigned to node id
            if (!this._nodeSubscriptions.TryGetValue(node.NodeId, out Dictionary<string, NamedItem> subscribers))
            {
                // The handler is hooked only when the first subscriber for a node id arrives, so
                // each node carries at most one handler from this registry.
                node.NodeDeleted += this.NodeDeletingEvent;

                subscribers = new Dictionary<string, NamedItem>();
                // The dictionary keyed by node id is the only record that the handler is hooked;
                // removing the entry without unhooking would let a later add hook it a second
                // time.
                this._nodeSubscriptions.Add(node.NodeId, subscribers);

                // Add subscriber
                subscribers.Add(subscriber.GetName(), subscriber);
            }
            else if (!subscribers.ContainsKey(subscriber.GetName()))
            {
                // Add subscriber
                subscribers.Add(subscriber.GetName(), subscriber);
            }
        }
    }

    /// <summary>
    /// Runs when a node is being deleted and drops every subscriber for it, so lookups by that id
    /// afterwards find nothing.
    /// </summary>
    private void NodeDeletingEvent(object sender, ValueEventArgs<INode> args)
    {
        INode node = args.GetValue();

        // Takes the same lock as AddReference so removal cannot interleave with a subscriber
        // being added to the same node.
        lock (this._syncLock)
        {
            // Remove events
            node.NodeDeleted -= this.NodeDeletingEvent;

            // Remove subscribers assigned to node id
            this._nodeSubscriptions.Remove(node.NodeId);
        }
    }

    /// <summary>
    /// Gets a subscriber registered for a node by its name.
    /// </summary>
    /// <param name="nodeId">Id of the node.</param>
    /// <param name="subName">Name of the subscriber.</param>
    /// <param name="subscriber">The subscriber found, otherwise null.</param>
    /// <returns>True if the subscriber was found.</returns>
    public bool TryGetReference(NodeId nodeId, string subName, out NamedItem subscriber)
    {
        // A missing node id and a missing subscriber name both give false with a null subscriber.
        bool ret = false;
        subscriber = null;

        // Readers share the writers' lock because Dictionary is not safe for reading while another
        // thread writes.
        lock (this._syncLock)
        {
            if (this._nodeSubscriptions.TryGetValue(nodeId, out Dictionary<string, NamedItem> dict))
            {
                if (dict.TryGetValue(subName, out subscriber))
                {
                    ret = true;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Gets all subscribers registered for a node.
    /// </summary>
    /// <param name="nodeId">Id of the node.</param>
    /// <returns>The subscribers registered for the node.</returns>
    public IEnumerable<NamedItem> GetReferencesById(NodeId nodeId)
    {
        // An unknown node id gives an empty list, never null.
        List<NamedItem> ret = new List<NamedItem>();

        lock (this._syncLock)
        {
            if (this._nodeSubscriptions.TryGetValue(nodeId, out Dictionary<string, NamedItem> dict))
            {
                // Copied inside the lock so callers can enumerate the result while other threads
                // add or remove subscribers.
                ret = dict.Values.ToList();
            }
        }

        return ret;
    }

    /// <summary>
    /// Removes a subscriber registered for a node.
    /// </summary>
    /// <param name="nodeId">Id of the node.</param>
    /// <param name="subName">Name of the subscriber.</param>
    public void RemoveReferenceByName(NodeId nodeId, string subName)
    {
        // An unknown node id or subscriber name is ignored; the node's entry stays even when its
        // last subscriber is removed, so its NodeDeleted handler stays hooked.
        lock (this._syncLock)
        {
            if (this._nodeSubscriptions.TryGetValue(nodeId, out Dictionary<string, NamedItem> dict))
            {
                dict.Remove(subName);
            }
        }
    }

    /// <summary>
    /// Inner dictionaries are keyed by subscriber name, so a second subscriber with a name already
    /// registered for the node is dropped and the first one kept.
    /// </summary>
    private readonly IDictionary<NodeId, Dictionary<String, NamedItem>> _nodeSubscriptions = new Dictionary<NodeId, Dictionary<String, NamedItem>>();
    private readonly object _syncLock = new object();
}

/// <inheritdoc />
public class SubscribeSubOperation : IAsyncReadSource<StatusEntry>
{
    private readonly ISubscriptionProvider _subscriptionProvider;
    private readonly INode _node;
    private readonly NodeConfiguration _parameters;
    private readonly ILogger _logger;

    /// <summary>
    /// Constructs an object for a subscribe operation on a node.
    /// </summary>
    /// <param name="node">Container node that the attribute is contained in.</param>
    /// <param name="subscriptionProvider">Provider used for the subscribe calls.</param>
    /// <param name="parameters">Parameters for the subscribe.</param>
    /// <param name="logger">Logger</param>
    public SubscribeSubOperation(
        INode node, 
        ISubscriptionProvider subscriptionProvider,
        NodeConfiguration parameters,
        ILogger logger)
    {
        this._node = node;
        this._subscriptionProvider = subscriptionProvider;
        this._parameters = parameters;
        this._logger = logger;
    }

    /// <inheritdoc />
    public IAsyncResult BeginRead(CallContext context, AsyncCallback callback, object state)
    {
        // The incoming context is not passed on; only the node and the arguments given at
        // construction are used.
        return this._subscriptionProvider.BeginSubscribe(this._node, this._parameters, callback, state);
    }

    /// <inheritdoc />
    public IEnumerable<StatusEntry> EndRead(IAsyncResult result)
    {
        // Always holds exactly one result, whether the subscribe succeeded or failed, so callers
        // never see an exception from EndRead.
        List<StatusEntry> results = new List<StatusEntry>();

        try
        {
            // Get result 
            results.Add(this._subscriptionProvider.EndSubscribe(result));
        }
        catch (StatusException ex)
        {
            // Missing fault data
            StatusEntry failed = new StatusEntry();
            failed.SetStatus(ex.Status);
            failed.SetState(null);
            results.Add(failed);

            var entry = new LogEntry(
                "Subscribe sub operation EndRun() ended unsuccessfully with StatusException.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }
        catch (Exception ex)
        {
            // Any other exception is mapped to a generic Fail status so it is reported like a
            // status failure.
            Status status = new Status(
                StatusCodes.InformationModelStatus.Fail,
                StatusType.Bad,
                false);

            // Missing fault data
            StatusEntry failed = new StatusEntry();
            failed.SetStatus(status);
            failed.SetState(null);
            results.Add(failed);

            var entry = new LogEntry(
                "Unhandled exception occurred while executing EndRun() for subscribe sub operation.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }

        return results;
    }
}

/// <inheritdoc />
public class UnsubscribeSubOperation : IAsyncReadSource<StatusHolder>
{
    private readonly ISubscriptionProvider _subscriptionProvider;
    private readonly ILogger _logger;
    private readonly INode _node;
    private readonly string _attributeName;
    private readonly CallContext _subscribeContext;
    private readonly OperationState _parameters;

    /// <summary>
    /// Constructs an object for an unsubscribe operation on a node.
    /// </summary>
    /// <param name="node">Node that sub operation is being called on.</param>
    /// <param name="subscriptionProvider">Provider used for the unsubscribe calls.</param>
    /// <param name="attributeName">Name of the subscribed attribute.</param>
    /// <param name="parameters">Subscription item needed to complete request.</param>
    /// <param name="logger">Logger</param>
    /// <param name="subscribeContext">Context from subscribe operation.</param>
    public UnsubscribeSubOperation(
        INode node, 
        ISubscriptionProvider subscriptionProvider,
        string attributeName, 
        OperationState parameters,
        ILogger logger,
        CallContext subscribeContext)
    {
        this._node = node;
        this._subscriptionProvider = subscriptionProvider;
        this._attributeName = attributeName;
        this._parameters = parameters;
        this._logger = logger;
        this._subscribeContext = subscribeContext;
    }

    /// <inheritdoc />
    public IAsyncResult BeginRead(CallContext context, AsyncCallback callback, object state)
    {
        // Uses the context captured from the subscribe call rather than the one passed here, so
        // the unsubscribe runs with the same context the subscription was made under.
        return this._subscriptionProvider.BeginUnsubscribe(this._node, this._attributeName, this._parameters, this._subscribeContext, callback, state);
    }

    /// <inheritdoc />
    public IEnumerable<StatusHolder> EndRead(IAsyncResult result)
    {
        // Always holds exactly one result; failures become a result carrying only a status.
        List<StatusHolder> ret = new List<StatusHolder>();

        try
        {
            ret.Add(this._subscriptionProvider.EndUnsubscribe(result));
        }
        catch (StatusException ex)
        {
            StatusHolder failed = new StatusHolder();
            failed.SetStatus(ex.Status);
            ret.Add(failed);

            var entry = new LogEntry(
                "Unsubscribe sub operation EndRun() ended unsuccessfully with StatusException.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }
        catch (Exception ex)
        {
            // Exceptions other than StatusException are reported with a generic Fail status and
            // logged.
            Status status = new Status(
                StatusCodes.InformationModelStatus.Fail,
                StatusType.Bad,
                false);

            StatusHolder failed = new StatusHolder();
            failed.SetStatus(status);
            ret.Add(failed);

            var entry = new LogEntry(
                "Unhandled exception occurred while executing EndRun() for unsubscribe sub operation.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            entry.ExtendedProperties.Add("SubOperation", this);
            entry.ExtendedProperties.Add("Exception", ex);
            this._logger.Log(entry);
        }

        return ret;
    }
}

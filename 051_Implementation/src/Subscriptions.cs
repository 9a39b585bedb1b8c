/*
 * Routes client subscriptions on node attributes through a shared registry and the configuration.
 * BeginCreateSubscription records a PublishingListener and, for the first waiting request of a
 * node key, asks the node to subscribe; requests queued meanwhile wait as EventItems until
 * FinishNodeSubscribe completes them all with one status. A successful subscribe leaves an updater
 * and outbound state per key, which Publish uses to re-read the attribute and
 * BeginDeleteSubscription passes back to the node on the last removal. Reads return through
 * InboundPublish to matching listeners, whose callbacks run outside the lock that guards the
 * registry and the updater map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Results;
using ConfigurationPublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;

/// <summary>
/// One client subscription: its id, the node attribute it watches and where its values go.
/// </summary>
public class SubscriptionInfo
{
    /// <summary>
    /// The specifier's values are copied here, so reassigning the specifier's properties later does
    /// not change this subscription.
    /// </summary>
    public SubscriptionInfo(SubscriptionId id, NodeKey key, InternalSubscribeSpecifier specifier)
    {
        Id = id;
        Key = key;
        AttributeName = specifier.AttributeName;
        CallContext = specifier.CallContext;
        PublishCallback = specifier.PublishCallback;
        PublishState = specifier.PublishState;
    }

    public SubscriptionId Id { get; private set; }

    public NodeKey Key { get; private set; }

    public string AttributeName { get; private set; }

    public CallContext CallContext { get; private set; }

    public IPublishing<PublishResult, SubscriptionGoneResult> PublishCallback { get; private set; }

    public object PublishState { get; private set; }
}

/// <summary>
/// A subscribe request waiting until the node has subscribed its attribute in the configuration.
/// </summary>
public class EventItem
{
    /// <summary>
    /// Result stays pending until FinishNodeSubscribe completes it with the outcome of the node's
    /// subscribe.
    /// </summary>
    public EventItem(SubscriptionId subscriptionId, AsyncResult<StatusSubscription> result)
    {
        SubscriptionId = subscriptionId;
        Result = result;
    }

    public SubscriptionId SubscriptionId { get; private set; }

    public AsyncResult<StatusSubscription> Result { get; private set; }
}

/// <summary>
/// Hands the values read for a subscription to the client's publish callback.
/// </summary>
public class PublishingListener : ISubscriptionListener
{
    public PublishingListener(SubscriptionInfo subscription)
    {
        Subscription = subscription;
    }

    public SubscriptionInfo Subscription { get; private set; }

    /// <summary>
    /// Publishes the subscribed attribute from the read; a failed read is published with its status.
    /// </summary>
    public void OnReadResult(ReadResult result)
    {
        // FirstOrDefault takes the first result with a matching name; a null AttributeReadResults
        // or no match leaves attribute null, and a null value is then published.
        var attribute = result.AttributeReadResults?.FirstOrDefault(item => item.AttributeName == Subscription.AttributeName);
        // The attribute's own status wins; without one the read's overall status is used, e.g. a
        // failed read with no attribute results publishes the read's status with a null value.
        Status status = attribute != null && attribute.Status != null ? attribute.Status : result.Status;
        Subscription.PublishCallback.Publish(new PublishResult(result.Id, status, Subscription.AttributeName, attribute?.AttributeValue, Subscription.Id, Subscription.PublishState));
    }

    public void OnStatus(Status status)
    {
        // Reports that the subscription ended with the given status instead of publishing a value.
        Subscription.PublishCallback.NotifySubscriptionGone(new SubscriptionGoneResult
        {
            Status = status,
            AttributeName = Subscription.AttributeName,
            SubscriptionId = Subscription.Id,
            PublishState = Subscription.PublishState
        });
    }
}

/// <summary>
/// Creates a <see cref="PublishingListener"/> for each subscription.
/// </summary>
public class PublishingListenerFactory : ISubscriptionListenerFactory
{
    public ISubscriptionListener CreateListener(SubscriptionInfo subscription)
    {
        return new PublishingListener(subscription);
    }
}

/// <summary>
/// The information model's subscription manager. Client subscriptions on the same node attribute
/// share one subscription of the node in the configuration; the configuration's publish (whose
/// state is the node key) makes the node's publish handler read the attribute again, and the read
/// comes back through InboundPublish to every listener of that language.
/// </summary>
public class InformationModelSubscriptionManager : ISubscriptionManager, IConfigurationPublishing
{
    /// <summary>
    /// Holds the listeners, the waiting EventItems and the outbound state per key; every call into
    /// it in this class is made while holding syncRoot.
    /// </summary>
    private readonly ISubscriptionManager2 registry;
    private readonly ISubscriptionListenerFactory listenerFactory;
    private readonly ILogger logger;
    private readonly IDeviceInformationService deviceInformationService;
    /// <summary>
    /// The request side of a node's successful subscribe, per key; its presence is what makes
    /// Publish refresh the key, and BeginDeleteSubscription removes it on the last unsubscribe.
    /// </summary>
    private readonly Dictionary<NodeKey, IAttributeUpdater> updaters = new Dictionary<NodeKey, IAttributeUpdater>();
    /// <summary>
    /// Guards registry and updaters; node calls, publish callbacks and async completions all run
    /// outside it.
    /// </summary>
    private readonly object syncRoot = new object();

    public InformationModelSubscriptionManager(ISubscriptionManager2 registry, ISubscriptionListenerFactory listenerFactory, ILogger logger, IDeviceInformationService deviceInformationService)
    {
        this.registry = registry;
        this.listenerFactory = listenerFactory;
        this.logger = logger;
        this.deviceInformationService = deviceInformationService;
    }

    /// <summary>
    /// Adds a listener for the node attribute. The first subscription of an attribute subscribes the
    /// node; those arriving while that runs wait for its outcome; later ones succeed at once.
    /// </summary>
    public IAsyncResult BeginCreateSubscription(INode nodeToSubscribe, InternalSubscribeSpecifier subscribeSpecifier, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<StatusSubscription>(callback, state);
        var subscriptionId = new SubscriptionId(subscribeSpecifier.Id);
        // The key combines the specifier id, the node and the attribute name, and NodeKey.AreEqual
        // on it later decides which listeners belong to the same node attribute.
        var key = new NodeKey(subscribeSpecifier.Id, nodeToSubscribe, subscribeSpecifier.AttributeName);
        bool subscribeNode = false;
        bool subscribed = false;

        lock (syncRoot)
        {
            // The listener is registered before any node subscribe starts, so reads delivered
            // through InboundPublish can reach it as soon as the node publishes.
            registry.AddListener(key, listenerFactory.CreateListener(new SubscriptionInfo(subscriptionId, key, subscribeSpecifier)));
            // When HasListeners reports true the request completes at once with Good; otherwise it
            // is queued as an EventItem, and subscribeNode is set only when no other item was
            // queued for the key, so one node subscribe serves every waiter.
            if (registry.HasListeners(key))
            {
                subscribed = true;
            }
            else
            {
                subscribeNode = !registry.HasItems(key);
                registry.AddItem(key, new EventItem(subscriptionId, asyncResult));
            }
        }

        if (subscribed)
        {
            // Completed after the lock is released, since completing may run the caller's callback
            // right away.
            asyncResult.SetAsCompleted(CreateResult(new Status(null, StatusType.Good, true), subscriptionId), null, true);
        }
        else if (subscribeNode)
        {
            try
            {
                // The manager itself and the key go into the configuration, so the configuration's
                // publishes come back to Publish with the key as their state.
                var configuration = new NodeConfiguration(subscribeSpecifier.Id, subscribeSpecifier.AttributeName, subscribeSpecifier.Interval,
                    subscribeSpecifier.CallContext, this, key, deviceInformationService);
                // The key travels as AsyncState and is read back in NodeSubscribed.
                nodeToSubscribe.BeginSubscribe(configuration, NodeSubscribed, key);
            }
            catch (StatusException exception)
            {
                // A synchronous failure takes the same path as an asynchronous one: every waiting
                // request fails with that status and its subscription is removed.
                FinishNodeSubscribe(key, exception.Status, null);
            }
            catch (Exception exception)
            {
                Log("Subscribing the node failed.", exception);
                FinishNodeSubscribe(key, new Status(StatusCodes.InformationModelStatus.GeneralFailure, StatusType.Bad, false), null);
            }
        }

        return asyncResult;
    }

    public StatusSubscription EndCreateSubscription(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusSubscription>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Removes the subscription; the last one of a node attribute unsubscribes the node.
    /// </summary>
    public IAsyncResult BeginDeleteSubscription(SubscriptionId subscriptionId, CallContext callContext, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<Status>(callback, state);
        NodeKey key;
        IAttributeUpdater updater = null;
        ISubscriptionSource outbound = null;
        bool last;

        lock (syncRoot)
        {
            if (!registry.TryGetSubscription(subscriptionId, out key))
            {
                // An unknown or already deleted id completes at once with SubscriptionNotFound and
                // touches nothing else.
                asyncResult.SetAsCompleted(new Status(StatusCodes.InformationModelStatus.SubscriptionNotFound, StatusType.Bad, false), null, true);
                return asyncResult;
            }

            registry.RemoveSubscription(subscriptionId);
            // last is true when no remaining listener on the node shares this key; e.g. two
            // subscriptions on one attribute need two deletes before the node is unsubscribed.
            last = !registry.GetListenersForNode(key.GetNode().NodeId).Any(listener => NodeKey.AreEqual(listener.Subscription.Key, key));
            if (last && registry.HasListeners(key))
            {
                // State and updater are taken, and the updater dropped, under the lock, so Publish
                // stops refreshing this key before the node's unsubscribe begins.
                outbound = registry.GetState(key);
                updaters.TryGetValue(key, out updater);
                updaters.Remove(key);
            }
        }

        // When other subscriptions still share the key, or no outbound state was stored for it,
        // the delete ends here with Good and the node is not called.
        if (outbound == null)
        {
            asyncResult.SetAsCompleted(new Status(null, StatusType.Good, true), null, true);
            return asyncResult;
        }

        // The operation hands back the request and response pair that FinishNodeSubscribe stored
        // from the node's subscribe.
        var operation = new OperationState();
        operation.SetRequest(updater);
        operation.SetResponse(outbound);
        try
        {
            key.GetNode().BeginUnsubscribe(key.GetKey(), operation, callContext, ar =>
            {
                Status status;
                try
                {
                    // The status from EndUnsubscribe, or from a thrown StatusException, becomes
                    // the result of the delete.
                    status = key.GetNode().EndUnsubscribe(ar).GetStatus();
                }
                catch (StatusException exception)
                {
                    status = exception.Status;
                }
                asyncResult.SetAsCompleted(status, null, false);
            }, null);
        }
        catch (StatusException exception)
        {
            asyncResult.SetAsCompleted(exception.Status, null, true);
        }

        return asyncResult;
    }

    public Status EndDeleteSubscription(IAsyncResult asyncResult)
    {
        return ((AsyncResult<Status>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Gives the read to the listeners of the node attribute whose call context has the language.
    /// </summary>
    public void InboundPublish(NodeKey dataId, string language, ReadResult readResult)
    {
        List<ISubscriptionListener> listeners;
        lock (syncRoot)
        {
            // Only listeners with an equal key and the same language get the read, so a read made
            // for one language skips listeners of another; they are copied under the lock and
            // called outside it.
            listeners = registry.GetListenersForNode(dataId.GetNode().NodeId)
                .Where(listener => NodeKey.AreEqual(listener.Subscription.Key, dataId) && listener.Subscription.CallContext.LanguageName == language)
                .ToList();
        }

        foreach (var listener in listeners)
        {
            // A throwing callback is logged and the remaining listeners still receive the read.
            try
            {
                listener.OnReadResult(readResult);
            }
            catch (Exception exception)
            {
                Log("A subscription's publish callback failed.", exception);
            }
        }
    }

    public ISubscriptionSource GetOutboundSubDataForReconcile(NodeKey dataId)
    {
        lock (syncRoot)
        {
            // Reconciliation reads the key's stored subscription data under the same lock that
            // subscribe and delete use.
            return registry.GetSubscriptionState(dataId);
        }
    }

    public void FinishOutboundSubDataReconcile(Status status, NodeKey dataId, ISubscriptionSource modifiedSubData)
    {
        lock (syncRoot)
        {
            // The reconciled data replaces the key's stored state.
            registry.SetState(dataId, modifiedSubData);
        }
    }

    public IConfigurationPublishing GetConfigurationPublishing()
    {
        return this;
    }

    /// <summary>
    /// A change published by the configuration for a node key: its publish handler reads the
    /// attribute again in the languages of its listeners.
    /// </summary>
    public void Publish(ConfigurationPublishResult publishResult)
    {
        // A publish whose state is not a NodeKey, or whose key has no updater (never subscribed
        // successfully or already deleted), is ignored.
        var key = publishResult.PublishState as NodeKey;
        IAttributeUpdater updater = null;
        List<string> languages = null;
        lock (syncRoot)
        {
            if (key != null && updaters.TryGetValue(key, out updater))
            {
                // Distinct languages of the key's listeners: listeners in en, en and de produce a
                // single update for en and de.
                languages = registry.GetListenersForNode(key.GetNode().NodeId)
                    .Where(listener => NodeKey.AreEqual(listener.Subscription.Key, key))
                    .Select(listener => listener.Subscription.CallContext.LanguageName)
                    .Distinct()
                    .ToList();
            }
        }

        // languages is set whenever updater is, and the && stops before Count when updater is
        // null.
        if (updater != null && languages.Count > 0)
        {
            // The update runs after the lock is released.
            updater.UpdateAttributes(key, languages);
        }
    }

    private void NodeSubscribed(IAsyncResult asyncResult)
    {
        var key = (NodeKey)asyncResult.AsyncState;
        Status status;
        OperationState operation = null;
        try
        {
            // EndSubscribe yields both the status and the operation state; a thrown exception
            // leaves operation null, which FinishNodeSubscribe counts as failure.
            StatusEntry entry = key.GetNode().EndSubscribe(asyncResult);
            status = entry.GetStatus();
            operation = entry.GetState();
        }
        catch (StatusException exception)
        {
            status = exception.Status;
        }
        catch (Exception exception)
        {
            Log("Ending the node's subscribe failed.", exception);
            status = new Status(StatusCodes.InformationModelStatus.GeneralFailure, StatusType.Bad, false);
        }

        FinishNodeSubscribe(key, status, operation);
    }

    private void FinishNodeSubscribe(NodeKey key, Status status, OperationState operation)
    {
        // Success needs a successful status and an operation; a Good status without an operation
        // still fails every waiter.
        bool succeeded = status != null && status.IsSuccessful && operation != null;
        List<EventItem> items;
        lock (syncRoot)
        {
            // The waiters are copied under the lock and completed only after it is released.
            items = registry.GetItems(key).ToList();
            if (succeeded)
            {
                // The response becomes the key's outbound state and the request its updater;
                // BeginDeleteSubscription later hands both back to the node.
                registry.SetState(key, operation.GetResponse());
                updaters[key] = operation.GetRequest();
            }
            else
            {
                // Removing each waiter's subscription means a later delete of that id reports
                // SubscriptionNotFound.
                foreach (var item in items)
                {
                    registry.RemoveSubscription(item.SubscriptionId);
                }
            }
        }

        foreach (var item in items)
        {
            // Every waiter receives the same status, paired with its own subscription id.
            item.Result.SetAsCompleted(CreateResult(status, item.SubscriptionId), null, false);
        }
    }

    private static StatusSubscription CreateResult(Status status, SubscriptionId subscriptionId)
    {
        var result = new StatusSubscription();
        result.SetStatus(status);
        result.SetSubscriptionId(subscriptionId);
        return result;
    }

    private void Log(string message, Exception exception)
    {
        // Errors are logged under the General and Information Model categories, with the exception
        // attached as an extended property.
        var entry = new LogEntry(message, new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
        entry.ExtendedProperties.Add("Exception", exception);
        logger.Log(entry);
    }
}

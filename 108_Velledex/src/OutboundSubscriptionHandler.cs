/*
 * Reconciles a node's outbound configuration subscriptions with the items a reconcile call asks
 * for. InvokeMethod fetches the node's previous SubscriptionRegistry from the subscription
 * manager. It keeps only the entries still requested, unsubscribes the rest, and then subscribes
 * any requested attribute, collection, moniker or value not yet known. Items the configuration
 * reports as NOT_FOUND are recorded in ItemKeys, so later passes skip them instead of retrying. If
 * a subscribe call fails in any other way, Unsubscribe is called for every subscription id in the
 * new registry, and the manager is then handed the final status and registry to finish the
 * reconcile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;

/// <summary>
/// Base class that keeps the outbound configuration subscriptions of a node in line with the requested items.
/// </summary>
public abstract class OutboundSubscriptionHandler : IMethodInvoker
{
    #region Protected Members

    /// <summary>
    /// List of topic names the service would subscribe.
    /// </summary>
    protected readonly List<string> SubscribedNames;
    /// <summary>
    /// Logger object.
    /// </summary>
    protected readonly ILogger Logger;
    /// <summary>
    /// Subscription Service Interface Object.
    /// </summary>
    private readonly ISubscriptionManager subscriptionManager;
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="OutboundSubscriptionHandler"/> class.
    /// </summary>
    /// <param name="logger"><see cref="ILogger"/> object of the Logging service.</param>
    /// <param name="subscriptionManager"><see cref="ISubscriptionManager"/> object of the subscription service.</param>
    /// <param name="subscribedNames">Collection of topic names.</param>
    protected OutboundSubscriptionHandler(ILogger logger, ISubscriptionManager subscriptionManager, List<string> subscribedNames)
    {
        // The list is stored by reference, not copied, and GetMethodNames returns this same
        // instance.
        SubscribedNames = subscribedNames;
        Logger = logger;
        this.subscriptionManager = subscriptionManager;
    }

    #endregion

    #region Interface Implementation

    /// <summary>
    /// Returns the list of topics the service shall subscribe.
    /// </summary>
    /// <returns>List of topics.</returns>
    public IEnumerable<string> GetMethodNames()
    {
        // Returns the stored list itself, so later changes to the contents of SubscribedNames
        // change what callers see.
        return SubscribedNames;
    }

    /// <summary>
    /// Reconciles the outbound subscriptions of the node.
    /// </summary>
    /// <param name="systemId">System Id.</param>
    /// <param name="node">Node being reconciled.</param>
    /// <param name="name">Topic name for the reconcile.</param>
    /// <param name="data">Data received with the topic being reconciled.</param>
    /// <param name="context">Context of the call.</param>
    /// <returns>Status of the reconcile.</returns>
    public Status InvokeMethod(SystemId systemId, INode node, string name, object data,
        CallContext context)
    {
        // The same key is used to fetch the previous registry, to finish the reconcile, and inside
        // every subscribe specifier, so all of them refer to one system, node and topic.
        var dataItem = new NodeKey(systemId, node, name);

        // The explicit cast throws if the manager returns an object that is not a
        // SubscriptionRegistry.
        SubscriptionRegistry reconcileData =
            (SubscriptionRegistry)subscriptionManager.GetOutboundSubDataForReconcile(dataItem);

        // The node must also be an IConfigurationNode, because its ConfigurationManager and
        // WorkspaceHandle are used for every subscribe and unsubscribe call.
        IConfigurationNode configNode = (IConfigurationNode)node;

        // Pruning runs before subscribing, so entries no longer requested are released first and
        // the subscribe step only sees entries it should keep; data must be an AttributeReadInfo
        // or the cast throws.
        SubscriptionRegistry newReconcileData =
            RetainRequestedSubscriptions(reconcileData, (AttributeReadInfo)data, configNode.ConfigurationManager, context);

        // Adds new subscription ids and NOT_FOUND items to newReconcileData in place.
        Status retStatus = SubscribeInConfigForChanges(subscriptionManager, configNode,
            (AttributeReadInfo)data,
            dataItem,
            context, ref newReconcileData);

        // After a failed subscribe, newReconcileData holds both the retained and the newly made
        // subscriptions, so both kinds are released here; the registry itself is not cleared and
        // is still passed on below.
        if (!retStatus.IsSuccessful)
        {
            foreach (SubscriptionId subscription in newReconcileData.GetSubscriptionIds())
            {
                Unsubscribe(configNode.ConfigurationManager, subscription, context);
            }
        }

        // Called on success and on failure alike, with the same key that was used to fetch the
        // previous data.
        subscriptionManager.FinishOutboundSubDataReconcile(retStatus, dataItem,
            (ISubscriptionSource)newReconcileData);

        // This is the status of the first subscribe call that failed other than with NOT_FOUND, or
        // the initial successful status if none did.
        return retStatus;
    }

    #endregion
    #region Helper method

    /// <summary>
    /// Helper method to subscribe to the configuration.
    /// </summary>
    private Status SubscribeInConfigForChanges(ISubscriptionManager manager,
        IConfigurationNode configNode,
        AttributeReadInfo readInfo,
        NodeKey dataItem,
        CallContext context,
        ref SubscriptionRegistry registry)
    {
        // Starts as successful and stays so unless a subscribe call fails with a status other than
        // NOT_FOUND.
        var retStatus = new Status(null, StatusType.None, true);

        // Subscribe to Attributes.
        foreach (AttributeFailure attribute in readInfo.GetAttributes())
        {
            // An item that got NOT_FOUND on an earlier reconcile and is still requested sits in
            // ItemKeys, so it is skipped here rather than subscribed again.
            if (registry.ItemKeys.Any(key => key.Matches(attribute)))
            {
                continue;
            }

            // Skips items already subscribed, whether retained from the previous registry or added
            // earlier in this call.
            if (registry.Subscriptions.Keys.Any(key => key.Matches(attribute)))
            {
                continue;
            }

            var result = ConfigurationSynchronousWrapper.SubscribeAttribute(
                new SubscribeAttributeSpecifier(dataItem.GetSystemId(),
                    attribute.GetMonikerData(),
                    configNode.WorkspaceHandle,
                    attribute.GetQualifier(),
                    0,
                    manager.GetConfigurationPublishing(),
                    dataItem, context),
                configNode.ConfigurationManager);

            // There are three outcomes: success stores the subscription id under the requested
            // item, NOT_FOUND records the item as missing without failing the reconcile, and any
            // other status ends the loop.
            if (result.Status.IsSuccessful)
            {
                registry.Subscriptions[attribute] = result.SubscriptionId;
            }
            else if (result.Status.StatusData is CommonStatus &&
                ((CommonStatus)(result.Status.StatusData)) == CommonStatus.NOT_FOUND)
            {
                registry.ItemKeys.Add(attribute);
            }
            else
            {
                // Only the first failing status is kept, and the break leaves the remaining
                // attributes untried.
                retStatus = result.Status;
                break;
            }
        }

        // Returning here means collections, monikers and values are not attempted once an
        // attribute has failed.
        if (!retStatus.IsSuccessful)
        {
            return retStatus;
        }

        // Subscribe to Collections.
        foreach (AttributeRequest collection in readInfo.GetCollections())
        {
            // Collections follow the same skip, subscribe and record rules as attributes.
            if (registry.ItemKeys.Any(key => key.Matches(collection)))
            {
                continue;
            }

            if (registry.Subscriptions.Keys.Any(key => key.Matches(collection)))
            {
                continue;
            }

            var result = ConfigurationSynchronousWrapper.SubscribeCollectionChange(
                new SubscribeCollectionChangeSpecifier(dataItem.GetSystemId(),
                    collection.GetMonikerData(),
                    configNode.WorkspaceHandle,
                    collection.GetQualifier(),
                    0,
                    manager.GetConfigurationPublishing(),
                    dataItem, context),
                configNode.ConfigurationManager);

            if (result.Status.IsSuccessful)
            {
                registry.Subscriptions[collection] = result.SubscriptionId;
            }
            else if (result.Status.StatusData is CommonStatus &&
                ((CommonStatus)(result.Status.StatusData)) == CommonStatus.NOT_FOUND)
            {
                registry.ItemKeys.Add(collection);
            }
            else
            {
                retStatus = result.Status;
                break;
            }
        }

        // A failed collection stops the pass before monikers and values.
        if (!retStatus.IsSuccessful)
        {
            return retStatus;
        }

        // Subscribe to Monikers.
        foreach (IMonikerSubscription moniker in readInfo.GetMonikers())
        {
            if (registry.ItemKeys.Any(key => key.Matches(moniker)))
            {
                continue;
            }

            if (registry.Subscriptions.Keys.Any(key => key.Matches(moniker)))
            {
                continue;
            }

            var specifier = new SubscribeTranslateMonikerSpecifier(dataItem.GetSystemId(),
                moniker.GetMonikerData(),
                configNode.WorkspaceHandle,
                moniker.GetQualifier(),
                0,
                manager.GetConfigurationPublishing(),
                dataItem, context);

            // Unlike attributes and collections, monikers are subscribed through the Begin and End
            // pair on the configuration manager, with an empty callback and no state; the End call
            // right after Begin supplies the result.
            IAsyncResult asyncResult = configNode.ConfigurationManager
                .BeginSubscribeTranslateMoniker(specifier, ar => { }, null);
            SubscribeResult result = configNode.ConfigurationManager.EndSubscribeTranslateMoniker(asyncResult);

            if (result.Status.IsSuccessful)
            {
                registry.Subscriptions[moniker] = result.SubscriptionId;
            }
            else if (result.Status.StatusData is CommonStatus &&
                ((CommonStatus)(result.Status.StatusData)) == CommonStatus.NOT_FOUND)
            {
                registry.ItemKeys.Add(moniker);
            }
            else
            {
                retStatus = result.Status;
                break;
            }
        }

        // A failed moniker stops the pass before values.
        if (!retStatus.IsSuccessful)
        {
            return retStatus;
        }

        // Subscribe to Values.
        foreach (IValueSubscription value in readInfo.GetValues())
        {
            if (registry.ItemKeys.Any(key => key.Matches(value)))
            {
                continue;
            }

            if (registry.Subscriptions.Keys.Any(key => key.Matches(value)))
            {
                continue;
            }

            // Unlike the other three kinds, the value specifier takes no qualifier.
            var specifier = new SubscribeValueSpecifier(dataItem.GetSystemId(),
                value.GetMonikerData(),
                configNode.WorkspaceHandle,
                0,
                manager.GetConfigurationPublishing(),
                dataItem, context);

            IAsyncResult asyncResult = configNode.ConfigurationManager
                .BeginSubscribeValue(specifier, ar => { }, null);
            SubscribeResult result = configNode.ConfigurationManager.EndSubscribeValue(asyncResult);

            if (result.Status.IsSuccessful)
            {
                registry.Subscriptions[value] = result.SubscriptionId;
            }
            else if (result.Status.StatusData is CommonStatus &&
                ((CommonStatus)(result.Status.StatusData)) == CommonStatus.NOT_FOUND)
            {
                registry.ItemKeys.Add(value);
            }
            else
            {
                retStatus = result.Status;
                break;
            }
        }

        // Reaching this point means the three earlier kinds succeeded, so this is the status left
        // by the value loop.
        return retStatus;
    }

    /// <summary>
    /// Keeps the subscriptions that are still requested and unsubscribes the others.
    /// </summary>
    private SubscriptionRegistry RetainRequestedSubscriptions(
        SubscriptionRegistry previousData, AttributeReadInfo readInfo,
        IConfigurationManager configurationManager, CallContext context)
    {
        // A fresh registry is built rather than editing previousData, so any entry not copied here
        // drops out of the reconcile state.
        var retVal = new SubscriptionRegistry();

        // Example: if the previous registry held subscriptions for attributes A and B and the
        // request now lists only A, A's entry is copied and B's id is unsubscribed at once.
        foreach (KeyValuePair<ItemKey, SubscriptionId> item in previousData.Subscriptions)
        {
            // Only requested attributes, collections and monikers are tested here; a matching key
            // keeps its existing subscription id.
            if (readInfo.GetAttributes().Exists(existing => existing.Matches(item.Key)) ||
                readInfo.GetCollections().Exists(existing => existing.Matches(item.Key)) ||
                readInfo.GetMonikers().Exists(existing => existing.Matches(item.Key)))
            {
                ((ICollection<KeyValuePair<ItemKey, SubscriptionId>>)retVal.Subscriptions).Add(item);
            }
            else
            {
                // A failed unsubscribe is only logged, so pruning carries on with the next entry.
                Unsubscribe(configurationManager, item.Value, context);
            }
        }

        // NOT_FOUND items carry over under the same matching test; those that no longer match are
        // dropped with nothing to unsubscribe, since they never got a subscription id.
        foreach (ItemKey key in previousData.ItemKeys)
        {
            if (readInfo.GetAttributes().Exists(existing => existing.Matches(key)) ||
                readInfo.GetCollections().Exists(existing => existing.Matches(key)) ||
                readInfo.GetMonikers().Exists(existing => existing.Matches(key)))
            {
                retVal.ItemKeys.Add(key);
            }
        }

        // An empty previous registry yields an empty registry here.
        return retVal;
    }

    /// <summary>
    /// Removes a subscription from the configuration and logs a failure.
    /// </summary>
    private void Unsubscribe(IConfigurationManager configurationManager, SubscriptionId subscription, CallContext context)
    {
        // A failed status is logged and not returned, so callers cannot tell whether the release
        // succeeded.
        UnsubscribeResult result = ConfigurationSynchronousWrapper.Unsubscribe(
            new UnsubscribeSpecifier(subscription, context),
            configurationManager);

        if (!result.Status.IsSuccessful)
        {
            // The entry is tagged with the General and Information Model categories at Error
            // level.
            var logEntry = new LogEntry("Unsubscribe failed in configuration.",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);

            // The full status object is added under "Status" so the cause of the failure is kept
            // in the log.
            logEntry.ExtendedProperties.Add("Status", result.Status);
            this.Logger.Log(logEntry);
        }
    }

    #endregion
}

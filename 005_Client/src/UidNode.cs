/*
 * Exposes a node whose "Value" attribute holds XML describing UID items. The items can be read
 * once or received through a subscription. GetItems reads the attribute directly, and Publish
 * handles values pushed to subscribers. Both paths end in ConvertToListUidBase, which logs
 * failures and records them as statuses instead of throwing. A SubscriptionHandler is created in
 * OnInitialized at the end of each constructor and owns the subscriptions. SubscribeToItems
 * registers callers for "Value", Publish forwards incoming values along with a conversion handler,
 * and NotifySubscriptionGone passes removal notices to the handler.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;

public class UidNode : BaseNode, IUid, IPublishing<PublishResult, SubscriptionGoneResult>
{
    private readonly IBaseTFactory baseTFactory;
    private readonly IUidResultConverter uidResultConverter;
    /// <summary>
    /// This field is not readonly because it is assigned in OnInitialized rather than directly in
    /// the constructor. Subscribe, Publish and NotifySubscriptionGone all depend on it being set
    /// first.
    /// </summary>
    private SubscriptionHandler subscriptionManagement;

    public UidNode(Node node, IActivityManager nodeActivityManager,
        ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, SystemId systemId)
        : base(node, nodeActivityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        if (baseTFactory == null)
            throw new ArgumentNullException("baseTFactory", "Must provide a valid BaseTFactory");
        if (uidResultConverter == null)
            throw new ArgumentNullException("uidResultConverter", "Must provide a valid uidResultConverter");

        this.uidResultConverter = uidResultConverter;
        this.baseTFactory = baseTFactory;
        // This call comes last, after both dependencies are stored, so the handler is created on a
        // fully initialised node.
        OnInitialized();
    }


    protected override void OnInitialized()
    {
        // The node passes itself as both of the handler's first two arguments.
        subscriptionManagement = new SubscriptionHandler(this, this, Logger);
    }

    public UidNode(NodeId nodeId, IActivityManager nodeActivityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, SystemId systemId)
        : base(nodeId, nodeActivityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        if (baseTFactory == null)
            throw new ArgumentNullException("baseTFactory", "Must provide a valid BaseTFactory");
        if (uidResultConverter == null)
            throw new ArgumentNullException("uidResultConverter", "Must provide a valid uidResultConverter");

        this.uidResultConverter = uidResultConverter;
        this.baseTFactory = baseTFactory;
        OnInitialized();

    }

    public ResultList<IUidBase> GetItems()
    {
        ResultList<IUidBase> uidItems;

        // If the read fails, the list is empty and carries the attribute's status as the cause,
        // tagged UnableToReadXmlValue.
        var valueResult = GetAttribute("Value");

        if (valueResult.Status.IsSuccessful)
        {
            // A value that is not a string becomes null here. Unlike the publish handler, which
            // rejects non-string values up front, this path passes that null on to
            // ConvertToListUidBase.
            string xml = valueResult.Data.Value as string;
            uidItems = ConvertToListUidBase(xml);
        }
        else
        {
            uidItems = new ResultList<IUidBase>();
            uidItems.SetStatusFailure(valueResult.Status, ClientStatus.UnableToReadXmlValue);
        }

        return uidItems;
    }

    public SingleResult<SubscriptionId> SubscribeToItems(IPublishing<PublishItemsResult, SubscribeToModelGoneResult> callback, object state)
    {
        // Subscribes to the "Value" attribute. Results reach the callback as PublishItemsResult
        // together with the caller's state object.
        return subscriptionManagement.Subscribe<PublishItemsResult>("Value", callback, state);
    }

    public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
    {
        subscriptionManagement.NotifySubscriptionGone<PublishItemsResult>(subGoneResult);
    }

    /// <summary>
    /// A published value that is not a string, including null, gives a failed item list with no
    /// cause status instead of throwing.
    /// </summary>
    private PublishItemsResult ValueSubscribedCallBackMessageHandler(object value)
    {
        var subscriptionCallBackResult = new PublishItemsResult();

        if (value is string xml)
        {
            ResultList<IUidBase> items = ConvertToListUidBase(xml);
            subscriptionCallBackResult.Items = items;
        }
        else
        {
            var items = new ResultList<IUidBase>();
            items.SetStatusFailure(null, ClientStatus.UnableToReadPublishedValue);
            subscriptionCallBackResult.Items = items;
        }

        return subscriptionCallBackResult;
    }

    public void Publish(PublishResult publishResult)
    {
        if (publishResult == null)
            throw new ArgumentNullException("publishResult", "Must provide a valid publishResult");

        // The null check throws before the handler is involved. After it, each published value is
        // converted by ValueSubscribedCallBackMessageHandler.
        subscriptionManagement.Publish<PublishItemsResult>(publishResult, ValueSubscribedCallBackMessageHandler);
    }

    /// <summary>
    /// Returns a list with at most one entry: either one converted single result, or no entries and
    /// a failure status. Exceptions from the factory or the converter are caught, logged under the
    /// "General" and "Client" categories at Error level, and tagged UnableToParseXmlCollectionItem.
    /// </summary>
    ResultList<IUidBase> ConvertToListUidBase(string xml)
    {
       var results = new ResultList<IUidBase>();

        try
        {
            var transferableObject = baseTFactory.CreateBaseT(xml);
            var result = uidResultConverter.ConvertObject(transferableObject, ModelContext, Id);
            // The converter's outcome is wrapped as one SingleResult. Any status it carries stays
            // inside that entry rather than on the list.
            results.AddSingleResult(uidResultConverter.ConvertToSingleResult<IUidBase>(result));
        }
        catch (StatusException se)
        {
            var logEvent = new LogEntry("A StatusException occurred when attempting to create a UID item.", new List<string> { "General", "Client" }, new Dictionary<string, object>() { { "StatusException", se } }, System.Diagnostics.TraceEventType.Error);
            Logger.Log(logEvent);
            results.SetStatusFailure(se.Status, ClientStatus.UnableToParseXmlCollectionItem);
        }
        catch (Exception e)
        {
            var logEvent = new LogEntry("An Exception occurred when attempting to create a UID item.", new List<string> { "General", "Client" }, new Dictionary<string, object>() { { "Exception", e } }, System.Diagnostics.TraceEventType.Error);
            Logger.Log(logEvent);
            // Exceptions other than StatusException record a null cause status. Their details
            // appear only in the log entry.
            results.SetStatusFailure(null, ClientStatus.UnableToParseXmlCollectionItem);
        }

        return results;
    }
}

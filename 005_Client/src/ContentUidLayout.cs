/*
 * Wraps a piece of UID content that is either fixed content, converted once when the layout is
 * built, or a model node whose "Value" attribute is read and subscribed to. The constructor picks
 * the mode from the node id string of the supplied layoutT, and every node-based method first
 * checks which mode is active. Reads and published updates go through the same steps: the raw
 * string value goes to the BaseT factory, the resulting record goes to the result converter, and
 * the converter produces a typed result. Subscriptions are set up through a SubscriptionHandler,
 * which is given SubscribeToAttribute and this layout as its publishing target. The publish
 * mediator decides which updates are forwarded, and its entry for a subscription is dropped on
 * unsubscribe or when the subscription is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using CommonStatus = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;

public abstract class ContentUidLayout<T> : ResultUidBase, IUidLayout<T>, IBookmarkable, IPublishing<PublishResult, SubscriptionGoneResult> where T : class, IUidContent
{
    /// <summary>
    /// Null means fixed-content mode and non-null means node mode. The field is readonly, so the
    /// mode cannot change after construction.
    /// </summary>
    private readonly NodeId _uidNodeId;
    private IUidContentPublishMediator _uidContentPublishMediator;
    /// <summary>
    /// Only assigned in fixed-content mode. In node mode it stays null, and GetContent builds fresh
    /// content from the node instead.
    /// </summary>
    private IUidContent _uidContent;
    private IActivityManager _activityManager;
    private ISubscriptionActivityManager _subscriptionActivityManager;

    private IBaseTFactory _baseTFactory;

    private ILogger _logger;

    private SystemId _systemId;

    /// <summary>
    /// Receives "Value" subscriptions from SubscribeToContent and forwards published updates to
    /// subscribers.
    /// </summary>
    private readonly SubscriptionHandler _subscriptionManager;

    private IModelContext _modelContext;

    public abstract SingleResult<string> GetBookmark();

    private IUidContent UidContent { get => _uidContent; set => _uidContent = value; }
    protected IActivityManager GetActivityManager() => _activityManager;
    protected void SetActivityManager(IActivityManager activityManager) => _activityManager = activityManager;
    protected ISubscriptionActivityManager GetSubscriptionActivityManager() => _subscriptionActivityManager;
    protected void SetSubscriptionActivityManager(ISubscriptionActivityManager subscriptionActivityManager) => _subscriptionActivityManager = subscriptionActivityManager;
    protected IBaseTFactory GetBaseTFactory() => _baseTFactory;
    protected void SetBaseTFactory(IBaseTFactory baseTFactory) => _baseTFactory = baseTFactory;
    protected ILogger GetLogger() => _logger;
    protected void SetLogger(ILogger logger) => _logger = logger;
    protected SystemId GetSystemId() => _systemId;
    protected void SetSystemId(SystemId systemId) => _systemId = systemId;
    public IModelContext ModelContext { get => _modelContext; private set => _modelContext = value; }

    /// <summary>
    /// Reads ModelContext on every call, so the user, language, max age and trace ids reflect the
    /// context at the time of the request. ModelContext must already be set, and the constructor
    /// sets it before anything can call this.
    /// </summary>
    protected Velledex.CCS.Common.Contexts.CallContext CreateCallContext()
    {
        return new Velledex.CCS.Common.Contexts.CallContext(
            userContext: ModelContext.UserContext,
            languageName: ModelContext.LanguageName,
            maxAge: ModelContext.MaxAgeResolver.GetMaxAge(),
            traceIds: ModelContext.GetTraceIds());
    }

    /// <summary>
    /// systemId and uidResultConverter are not null-checked here. Every other dependency throws
    /// ArgumentNullException when it is null.
    /// </summary>
    public ContentUidLayout(SubUidT layoutT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
        IModelContext modelContext, IBaseTFactory baseTFactory, ILogger logger, IUidResultConverter uidResultConverter,
        IUidContentPublishMediatorProvider uidContentPublishMediatorProvider, SystemId systemId) : base(uidResultConverter)
    {
        if (layoutT == null)
            throw (new ArgumentNullException("layoutT", "Must provide a valid LayoutT"));

        if (activityManager == null)
            throw (new ArgumentNullException("activityManager", "Must provide a valid ActivityManager"));

        if (subscriptionActivityManager == null)
            throw (new ArgumentNullException("subscriptionActivityManager", "Must provide a valid SubscriptionActivityManager"));

        if (modelContext == null)
            throw (new ArgumentNullException("modelContext", "Must provide a valid ModelContext"));

        if (baseTFactory == null)
            throw (new ArgumentNullException("baseTFactory", "Must provide a valid IBaseTFactory"));

        if (logger == null)
            throw (new ArgumentNullException("logger", "Must provide a valid ILogger"));

        if (uidContentPublishMediatorProvider == null)
            throw (new ArgumentNullException("uidContentPublishMediatorFactory", "Must provide a valid IUidContentPublishMediatorFactory"));

        SetActivityManager(activityManager);
        SetSubscriptionActivityManager(subscriptionActivityManager);
        ModelContext = modelContext;
        SetBaseTFactory(baseTFactory);
        SetLogger(logger);
        SetSystemId(systemId);
        // A null or empty id string selects fixed-content mode. Any other string becomes the
        // NodeId that all later reads and subscriptions target.
        string bookmark = layoutT.GetNodeIdString();

        if (string.IsNullOrEmpty(bookmark))
        {
            _uidNodeId = null;
            // The conversion runs once here, and GetContent returns this same object on every call
            // in fixed-content mode.
            UidContent = base.GetResultConverter().ConvertToUidContent(layoutT, modelContext, systemId);
        }
        else
        {
            _uidNodeId = new NodeId(bookmark);
        }

        _uidContentPublishMediator = uidContentPublishMediatorProvider.GetPublishMediator();

        // The handler is handed SubscribeToAttribute and this layout, so its subscriptions reuse
        // the attribute subscription path below.
        this._subscriptionManager = new SubscriptionHandler(SubscribeToAttribute, this, logger);
    }

    /// <summary>Retrieves the node represented by a bookmark</summary>
    /// <returns>The node represented by the bookmark.</returns>
    /// <remarks>
    /// The return will be null if this Uid doesn't represent a Bookmark.
    /// </remarks>
    protected Node GetNode()
    {
        // Without a node id there is no node to return, so callers must handle null.
        if (this._uidNodeId == null)
            return null;

        Node node = new Node { NodeId = this._uidNodeId };

        return node;
    }

    public virtual SingleResult<SubscriptionId> SubscribeToContent(IPublishing<PublishContentResult, SubscribeToModelGoneResult> hostCallback, object state)
    {
        // A fixed-content layout has no node to watch, so it returns a DataCannotChange status rather
        // than throwing. This check comes before the null check on hostCallback, so a null
        // callback is accepted in this mode.
        if (_uidNodeId == null)
            return new SingleResult<SubscriptionId>(null, CommonStatus.DataCannotChange);

        if (hostCallback == null)
            throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");

        // The content subscription is always a subscription to the node's "Value" attribute.
        return this._subscriptionManager.Subscribe<PublishContentResult>("Value", hostCallback, state);
    }

    public virtual SingleResult<SubscriptionId> SubscribeToAttribute(string attributeName, IPublishing<PublishResult, SubscriptionGoneResult> hostCallback, object state)
    {
        if(string.IsNullOrEmpty(attributeName))
            throw (new ArgumentNullException("attributeName", "attributeName cannot be empty"));
        if (null == hostCallback)
            throw (new ArgumentNullException("callback", "callback cannot be null"));

        // hostCallback and state travel inside the specifier, so publishes for this subscription
        // are delivered to that callback.
        SubscribeSpecifier specifier = new SubscribeSpecifier(_uidNodeId, "/", attributeName,
            0, CreateCallContext(), GetSystemId(), hostCallback, state);

        // EndSubscribe is called straight after BeginSubscribe, so this method blocks until the
        // subscription completes. That is why the completion callback is empty.
        IAsyncResult iar = GetSubscriptionActivityManager().BeginSubscribe(specifier, asyncResult => { }, null);

        SubscribeResult result = GetSubscriptionActivityManager().EndSubscribe(iar);

        if (!result.Status.IsSuccessful)
        {
            // The underlying status is kept and wrapped with SubscribeFailed, so the caller can
            // see both.
            return new SingleResult<SubscriptionId>(result.Status, ClientStatus.SubscribeFailed);
        }
        return new SingleResult<SubscriptionId>(result.SubscriptionId);
    }

    public virtual SingleResult<String> Unsubscribe(SubscriptionId subscriptionId)
    {
        if (null == subscriptionId)
            throw (new ArgumentNullException("subscriptionId", "subscriptionId cannot be null"));

        UnsubscribeSpecifier specifier = new UnsubscribeSpecifier(subscriptionId, CreateCallContext(), GetSystemId());

        IAsyncResult iar = GetSubscriptionActivityManager().BeginUnsubscribe(specifier, asyncResult => { }, null);

        UnsubscribeResult result = GetSubscriptionActivityManager().EndUnsubscribe(iar);

        // The mediator entry is removed before the status is checked. It is therefore cleared even
        // when the unsubscribe request failed.
        _uidContentPublishMediator.RemoveSubscriptionId(subscriptionId.ToString());

        if (!result.Status.IsSuccessful)
        {
            return new SingleResult<String>(result.Status, ClientStatus.UnsubscribeFailed);
        }
        return new SingleResult<String>("Unsubscribe completed successfully");
    }


    public SingleResult<T> GetContent()
    {
        // In fixed-content mode this stored content is the result. In node mode it is replaced
        // below.
        object uidContent = UidContent;

        if (this._uidNodeId != null)
        {
            BaseNode baseNode = new BaseNode(_uidNodeId, GetActivityManager(), GetSubscriptionActivityManager(), GetLogger(), ModelContext, GetSystemId());
            SingleResult<AttributeValue> valueResult = baseNode.GetAttribute("Value");

            if (!valueResult.Status.IsSuccessful)
            {
                // On a failed read, a Status object is passed to the converter in place of
                // content. The converter then builds the failing SingleResult from it.
                uidContent = new Status(ClientStatus.DataInterpretationFailed, StatusType.Bad, valueResult.Status, false);
            }
            else
            {
                // A value that is not a string becomes null through "as", and null is what
                // CreateBaseT receives.
                uidContent = ConvertToUidContent(valueResult.Data.Value as string);
            }
        }

        return base.GetResultConverter().ConvertToSingleResult<T>(uidContent);
    }
    /// <summary>
    /// Never lets an exception escape. A StatusException is logged and becomes a FailedUidContent
    /// that wraps the inner status. Any other exception is logged and becomes a FailedUidContent
    /// with DataInterpretationFailed and no inner status.
    /// </summary>
    private IUidContent ConvertToUidContent(string attributeValue)
    {
        IUidContent uidContent;

        try
        {
            BaseRecord baseRecord = GetBaseTFactory().CreateBaseT(attributeValue);

            uidContent = base.GetResultConverter().ConvertToUidContent(baseRecord, ModelContext, GetSystemId());
        }
        catch (StatusException se)
        {
            var logEntry = new LogEntry(
                message: "A StatusException occurred when attempting to create a BaseT item.",
                categoriesToLog: new List<string> { "General", "Client" },
                properties: new Dictionary<string, object> { { "StatusException", se } },
                severity: TraceEventType.Error);

            GetLogger().Log(logEntry);
            uidContent = new FailedUidContent(new Status(ClientStatus.DataInterpretationFailed, StatusType.Bad, se.Status, false));

        }
        catch (Exception e)
        {
            var logEntry = new LogEntry(
                message: string.Format("An {0} exception occurred when attempting to create a BaseT item", e.Message),
                categoriesToLog: new List<string> { "General", "Client" },
                properties: new Dictionary<string, object> { { "Exception", e } },
                severity: TraceEventType.Error);

            GetLogger().Log(logEntry);
            uidContent = new FailedUidContent(new Status(ClientStatus.DataInterpretationFailed, StatusType.Bad));

        }


        return uidContent;
    }

    /// <summary>
    /// Converts one published attribute value into the result sent to content subscribers. Null and
    /// non-string values both give null content with a Bad MissingValueResult status.
    /// </summary>
    private PublishContentResult ConvertToPublishResult(object attributeValue)
    {
        PublishContentResult subPublishResult = new PublishContentResult();
        string resultValue = attributeValue as string;

        if (null == resultValue)
        {
            subPublishResult.ContentValue = null;
            subPublishResult.Status = new Status(
                data: ClientStatus.MissingValueResult,
                type: StatusType.Bad);
        }
        else
        {
            var uidContent = ConvertToUidContent(resultValue);
            // Uses the same conversion as GetContent, so published content and read content match
            // for the same value.
            var uidContentResult = base.GetResultConverter().ConvertToSingleResult<T>(uidContent);

            subPublishResult.ContentValue = uidContentResult.Data;
            subPublishResult.Status = uidContentResult.Status;
        }

        return subPublishResult;
    }

    /// <summary>
    /// Receive a publish for a subscribed attribute.
    /// </summary>
    public void Publish(PublishResult publishResult)
    {
        string resultValue;
        if (null == publishResult)
            throw (new ArgumentNullException("publishResult", "Must provide a valid publishResult"));

        // A value that is not a string becomes null here. The mediator still sees it, and
        // ConvertToPublishResult would report MissingValueResult for it.
        resultValue = publishResult.AttributeValue as string;

        // The mediator decides from the raw value and the subscription id whether to forward the
        // update. When it declines, the update is dropped without any notice to subscribers.
        if (_uidContentPublishMediator.ShouldPublishContent(resultValue, publishResult.SubscriptionId.ToString()))
        {
            // The handler does the conversion through ConvertToPublishResult before delivery.
            this._subscriptionManager.Publish<PublishContentResult>(publishResult, ConvertToPublishResult);
        }
    }

    /// <summary>
    /// Handle a subscription going away.
    /// </summary>  
    public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
    {
        // The mediator entry is removed before the handler is notified, matching the cleanup done
        // in Unsubscribe.
        _uidContentPublishMediator.RemoveSubscriptionId(subGoneResult.SubscriptionId.ToString());

        this._subscriptionManager.NotifySubscriptionGone<PublishContentResult>(subGoneResult);
    }

    public SingleResult<string> GetBrowsePath()
    {
        SingleResult<string> result;

        // Fixed content has no node in the data model, so there is no browse path to read.
        if (null == _uidNodeId)
        {
            result = new SingleResult<string>(null, ClientStatus.BrowsePathNotInDataModel);
        }
        else
        {
            BaseNode baseNode = new BaseNode(_uidNodeId, GetActivityManager(), GetSubscriptionActivityManager(), GetLogger(), ModelContext, GetSystemId());
            SingleResult<AttributeValue> singleResult = baseNode.GetAttribute("BrowsePath");

            if (!singleResult.Status.IsSuccessful)
            {
                // Keeps the read status and adds ReadBrowsePathValueFailed.
                result = new SingleResult<string>(singleResult.Status, ClientStatus.ReadBrowsePathValueFailed);
            }
            else
            {
                // A browse path value that is not a string gives a successful result whose data is
                // null.
                result = new SingleResult<string>(singleResult.Data.Value as string);
            }
        }

        return result;
    }
}

/*
 * Represents a graph element of the uid model as a node that can be read and subscribed to. The
 * constructor derives the node id from the graph, stores converter sources for bookmark, label,
 * help, validity and visibility, and then calls OnInitialized to create the subscription handler
 * for the "Value" attribute. GetContent reads that attribute once, whereas SubscribeToContent
 * registers a host callback on the handler. Publish and NotifySubscriptionGone pass incoming
 * notifications to the same handler, and Publish supplies ConvertContent to turn each published
 * value into graph content.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Data.UidModels;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Implementation;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Subscription.Interfaces;

using Velledex.CCS.Client.Interfaces.Results;

    /// <summary>
    /// An object model node for a GraphT uid model element.
    /// </summary>
    public class GraphContent : BaseNode, IUidGraph, IPublishing<PublishResult, SubscriptionGoneResult>
    {
        /// <summary>
        /// Untyped sources from ConvertFromFunc, filled once in the constructor and turned into
        /// typed results by the matching getters through _converter.
        /// </summary>
        private readonly object _bookmarkSource;
        private readonly object _labelSource;
        private readonly object _helpSource;
        private readonly object _validitySource;
        private readonly object _visibilitySource;

        /// <summary>
        /// Created in OnInitialized and used by SubscribeToContent, Publish and
        /// NotifySubscriptionGone, so those calls rely on construction having finished.
        /// </summary>
        private SubscriptionHandler _valueHandler;

        private readonly IUidContentFactory _contentFactory;
        private readonly IUidResultConverter _converter;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public GraphContent(GraphT graph, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, IModelContext modelContext, ILogger logger, IUidContentFactory contentFactory, IUidResultConverter converter, SystemId systemId) : base(new NodeId(graph.GetNodeIdString()), activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {
            _contentFactory = contentFactory;
            _converter = converter;

            _bookmarkSource = _converter.ConvertFromFunc(graph.GetBookmark, modelContext, systemId);
            _labelSource    = _converter.ConvertFromFunc(graph.GetLabel, modelContext, systemId);
            _helpSource     = _converter.ConvertFromFunc(graph.GetHelp, modelContext, systemId);
            _validitySource = _converter.ConvertFromFunc(graph.GetValidity, modelContext, systemId);
            _visibilitySource = _converter.ConvertFromFunc(graph.GetVisibility, modelContext, systemId);
            // Runs last, after the factory and converter fields are set, because the handler it
            // creates is handed this node.
            OnInitialized();
        }

        /// <inheritdoc />
        protected override void OnInitialized()
        {
            // The handler receives the node's Subscribe method together with this instance, which
            // it can use when publishing.
            _valueHandler = new SubscriptionHandler(Subscribe, this, Logger);
        }

        /// <inheritdoc />
        public SingleResult<IUidGraphContent> GetContent()
        {
            var result = GetAttribute("Value");
            // The attribute must be read successfully and must hold a Graph. Otherwise the result
            // carries the attribute's status together with UidAttributeAccessError, and no content
            // is created.
            if (!result.Status.IsSuccessful || !(result.Data.Value is Graph))
                return new SingleResult<IUidGraphContent>(result.Status,ClientStatus.UidAttributeAccessError);

            return new SingleResult<IUidGraphContent>(_contentFactory.CreateUidGraphContent((Graph)result.Data.Value, ModelContext, Id));
        }

        /// <inheritdoc />
        public SingleResult<string> GetBookmark() { return _converter.ConvertToSingleResult<string>(_bookmarkSource); }

        /// <inheritdoc />
        public SingleResult<string> GetLabel() { return _converter.ConvertToSingleResult<string>(_labelSource); }

        /// <inheritdoc />
        public SingleResult<string> GetHelp() { return _converter.ConvertToSingleResult<string>(_helpSource); }

        /// <inheritdoc />
        public SingleResult<bool> GetValidity() { return _converter.ConvertToSingleResult<bool>(_validitySource); }

        /// <summary>
        /// A null callback throws. Otherwise the handler registers it on the same "Value" attribute
        /// that GetContent reads, and returns the subscription id.
        /// </summary>
        public SingleResult<SubscriptionId> SubscribeToContent(IPublishing<PublishContentResult, SubscribeToModelGoneResult> hostCallback, object state)
        {
            if (hostCallback == null)
                throw new ArgumentNullException(nameof(hostCallback), @"hostCallback cannot be null");
            return _valueHandler.Subscribe<PublishContentResult>("Value", hostCallback, state);
        }

        public void Publish(PublishResult publishResult)
        {
            if (publishResult == null)
                throw new ArgumentNullException(nameof(publishResult), @"Must provide a valid publishResult");
            // The handler calls ConvertContent on the published value before passing it on as a
            // PublishContentResult.
            _valueHandler.Publish<PublishContentResult>(publishResult, ConvertContent);
        }

        /// <summary>
        /// Any value that is not a Graph, null included, gives a result with no content and an
        /// InvalidPublishObjectType client status.
        /// </summary>
        private PublishContentResult ConvertContent(object value)
        {
            var result = new PublishContentResult();
            var graph = value as Graph;

            if (graph != null)
            {
                // The factory's content is wrapped so its status can be copied into the publish
                // result next to the content.
                var content = new SingleResult<IUidGraphContent>(_contentFactory.CreateUidGraphContent(graph, ModelContext, Id));
                result.ContentValue = content.Data;
                result.Status       = content.Status;
            }
            else
            {
                result.ContentValue  = null;
                result.Status        = new Status(ClientStatus.InvalidPublishObjectType, StatusType.Client);
            }

            return result;
        }

        public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            // Passes the loss of the subscription to the handler, typed as a PublishContentResult
            // like the notifications Publish sends.
            _valueHandler.NotifySubscriptionGone<PublishContentResult>(subGoneResult);
        }

        /// <inheritdoc />
        public SingleResult<bool> GetVisibility() { return this._converter.ConvertToSingleResult<bool>(_visibilitySource); }
    }

using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

public class ResourceFileAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    private readonly ValueResolver valueResolver;
    private readonly IUiElementBuilder uiElementBuilder;
    private readonly IPublishHandlerFactory publishHandlerFactory;
    /// <summary>
    /// This provider offers exactly one attribute, "Value". The list is returned as is from both
    /// GetReadableAttributes and GetSubscribableAttributes and is used for the read-time check, so it
    /// must match the names passed to the base constructor.
    /// </summary>
    private readonly List<string> attributeNames = new List<string>() {
        "Value"
    };

    public ResourceFileAttributeProvider(
        ValueResolver valueResolver,
        IUiElementBuilder uiElementBuilder,
        ISubscriptionManager subscriptionManager,
        IPublishHandlerFactory publishHandlerFactory,
        ILogger logger)
        : base(logger, subscriptionManager, new List<string>() { "Value" })
    {
        this.valueResolver = valueResolver;
        this.uiElementBuilder = uiElementBuilder;
        this.publishHandlerFactory = publishHandlerFactory;
    }

    public IEnumerable<string> GetReadableAttributes()
    {
        return attributeNames;
    }


    /// <summary>
    /// Async read one or more attributes from a node
    /// </summary>
    /// <param name="internalReadSpecifier"></param>
    /// <param name="callback"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier
        , AsyncCallback callback, object state)
    {
        AsyncResult<IEnumerable<AttributeReadResult>> result =
            new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // Verify correct node type.
        AttributeProviderHandler.CheckAttributeExists(internalReadSpecifier.AttributeNames.Single()
            , internalReadSpecifier.Node, attributeNames);
        try
        {
            // The cast assumes the node is a ConfigurationNode3; any other node type throws
            // InvalidCastException, which the catch below turns into the generic Bad status.
            ConfigurationNode3 resourceFilesNode = (ConfigurationNode3)internalReadSpecifier.Node;
            AttributeValueBox resourceFileConfigState = GetResourceFileConfigState(resourceFilesNode, internalReadSpecifier.CallContext);
            result.SetAsCompleted(new List<AttributeReadResult>()
            {
               new AttributeReadResult()
               {
                   // The result is always labelled with the single supported attribute, which
                   // matches the one name checked above.
                   AttributeName = attributeNames.First(),
                   Status = new Status(null, StatusType.Good, true),
                   AttributeValue = resourceFileConfigState
               }
            },
            exception: null,
            completedSynchronously: true);
        }
        catch (Exception e)
        {
            // Following call should not really throw.
            Status status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad);
            // A StatusException keeps its own status; any other exception is reported as the
            // generic Bad information-model status.
            if (e is StatusException)
            {
                status = ((StatusException)e).Status;
            }
            // report error via result.
            result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            result.SetAsCompleted(new List<AttributeReadResult>()
            {
               new AttributeReadResult()
               {
                   AttributeName = attributeNames.First(),
                   Status = status,
                   AttributeValue = null,
               }
            },
            exception: null,
            completedSynchronously: true);

            LogEntry logEntry = new LogEntry("Status Exception Gererating Resource File User Interface Definition."
                  , new List<String>() { "Information Model", "ResourceFiles" }, null
                  , System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        return result;
    }

    /// <summary>
    /// End read one or more attributes from a node
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <returns></returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Throws InvalidCastException if the handle did not come from BeginReadAttributes on this
        // type.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }


    #region ISubscribableAttributeProviderMethods
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return attributeNames;
    }

    /// <summary>
    /// Subscribe for changes of attribute on a node.
    /// </summary>
    /// <param name="inode"></param>
    /// <param name="subscriptionSpecifier"></param>
    /// <param name="callback"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public IAsyncResult BeginSubscribe(INode inode
        , NodeConfiguration subscriptionSpecifier, AsyncCallback callback, object state)
    {
        AsyncResult<StatusEntry> result;
        // Unlike the read path, the existence check and the node cast both run outside the try
        // block, so their exceptions reach the caller directly.
        AttributeProviderHandler.CheckAttributeExists(subscriptionSpecifier.GetNodeAttribute(), inode, SubscribedNames);
        ConfigurationNode3 resourceFilesNode = (ConfigurationNode3)inode;
        try
        {
            AttributeValueBox resourceFileConfigState = GetResourceFileConfigState(resourceFilesNode, subscriptionSpecifier.GetCallContext());
            // The subscription is set up from the Enabled flag of the freshly built value, so
            // building the user-interface definition must succeed first; if it fails, no
            // subscription is made.
            result = AttributeProviderHandler.BeginReadAttribute(subscriptionSpecifier
                , resourceFileConfigState.ReadInfo
                , ((IConfigurationNode)resourceFilesNode).WorkspaceHandle
                , ((IConfigurationNode)resourceFilesNode).ConfigurationManager
                , publishHandlerFactory, callback, state);
        }
        catch (Exception e)
        {
            // Following call should not really throw.
            Status status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad);
            if (e is StatusException)
            {
                status = ((StatusException)e).Status;
            }
            StatusEntry externalSubscriptionResult = AttributeProviderHandler.CreateReadResult(status);
            // report error via result.
            result = new AsyncResult<StatusEntry>(callback, state);
            result.SetAsCompleted(externalSubscriptionResult,
            exception: null,
            completedSynchronously: true);
            LogEntry logEntry = new LogEntry("Status Exception Subscribing to Resource File User Interface Definition."
                , new List<String>() { "Information Model", "ResourceFiles" }, null
                , System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        return result;
    }

    /// <summary>
    /// End SubscribeAttributeChanges invocation
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <returns></returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Do not expect exceptions here.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }
    #endregion

    #region IWritableAttributeProviderMethods
    /// <summary>
    /// Modify an attribute of a node
    /// </summary>
    /// <param name="inode"></param>
    /// <param name="attributeName"></param>
    /// <param name="subscription"></param>
    /// <param name="callContext"></param>
    /// <param name="asyncCallback"></param>
    /// <param name="asyncState"></param>
    /// <returns></returns>
    public IAsyncResult BeginUnsubscribe(INode inode
        , string attributeName
        , OperationState subscription
        , CallContext callContext
        , AsyncCallback asyncCallback, object asyncState)
    {
        Status status;
        StatusHolder result;
        AttributeProviderHandler.CheckAttributeExists(attributeName, inode, SubscribedNames);
        ConfigurationNode3 resourceFilesNode = (ConfigurationNode3)inode;
        // Whatever status UnsubscribeAll returns becomes the write result, and no exception is
        // caught here, so any failure in the call throws to the caller.
        status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)resourceFilesNode).ConfigurationManager
            , subscription.GetResponse().GetSubscriptionIds(), callContext);
        result = new StatusHolder();
        result.SetStatus(status);
        AsyncResult<StatusHolder> asyncResult =
            new AsyncResult<StatusHolder>(asyncCallback, asyncState);
        // Writes always finish synchronously; the callback sees a result that is already
        // completed.
        asyncResult.SetAsCompleted(result, exception: null, completedSynchronously: true);
        return asyncResult;
    }

    /// <summary>
    /// End modification of an attribute of a node
    /// </summary>
    /// <param name="asyncResult"></param>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    #endregion

    /// <summary>
    /// Reads the node's value first and then builds the user-interface element from
    /// (XElement)configState.Value, so the element must exist before it is built. Exceptions are not
    /// handled here, so read and subscribe both report them through their own catch blocks.
    /// </summary>
    AttributeValueBox GetResourceFileConfigState(ConfigurationNode3 resourceFilesNode, CallContext callcontext)
    {
        AttributeValueBox configState;
        configState = valueResolver.GetResourceMenu(resourceFilesNode, callcontext);
        this.uiElementBuilder.BuildUiElement(resourceFilesNode, (XElement)configState.Value, callcontext);
        return configState;
    }
}

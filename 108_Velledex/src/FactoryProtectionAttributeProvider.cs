/*
 * Serves one boolean attribute, IsFactoryProtectedVariable, for configuration reference nodes. A
 * read fetches the reference array named "factory_protection_array" from the node's configuration
 * manager, takes that array's Elements child and its children, and returns true when any child's
 * identifier matches the node's configuration reference by value access key. A subscribe finds the
 * same array and then subscribes to collection changes on its Elements, returning the subscription
 * id inside an OperationState. An unsubscribe takes that OperationState back and cancels its one
 * id. Each Begin method passes the node and its own AsyncResult to a private callback through a
 * Tuple async state, and that callback completes the AsyncResult in a finally block on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class FactoryProtectionAttributeProvider : IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Used only in OnSubscribe, to create the publish handler stored in the subscription handle.
    /// </summary>
    private readonly IPublishHandlerFactory publishHandlerFactory;

    /// <summary>
    /// Holds the single attribute name added by the constructor, and GetReadableAttributes returns
    /// it.
    /// </summary>
    private readonly List<string> readableAttributes = new List<string>();

    public FactoryProtectionAttributeProvider(IPublishHandlerFactory publishHandlerFactory)
    {
        this.readableAttributes.Add("IsFactoryProtectedVariable");
        this.publishHandlerFactory = publishHandlerFactory;
    }

    /// <summary>
    /// Argument and node checks throw synchronously, before any configuration call is started. The
    /// node must implement IConfigurationReferenceNode, or the cast below throws. The value arrives
    /// later through OnGetReferenceArray and is collected with EndReadAttributes.
    /// </summary>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // An IList is used as it is; any other sequence is copied once, so the count check and
        // First do not enumerate the source twice.
        var attributes = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();
        // Exactly one name is accepted. A request for zero or two names, even if one of them is
        // IsFactoryProtectedVariable, is rejected here.
        if (attributes.Count() != 1) {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. IsFactoryProtectedVariable");
        }

        ValidateSpecifier(attributes.First(), internalReadSpecifier.Node);

        var referenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;

        var context = internalReadSpecifier.CallContext;

        var specifier = new GetReferenceArrayByNameSpecifier(
            referenceNode.ConfigurationManager.Identifier,
            referenceNode.WorkspaceHandle,
            "factory_protection_array",
            internalReadSpecifier.CallContext);

        // OnGetReferenceArray casts AsyncState back to exactly this Tuple type, so the type
        // arguments and their order must stay in step with that callback.
        referenceNode.ConfigurationManager.BeginGetReferenceArrayByName(specifier, this.OnGetReferenceArray, new Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>(referenceNode, context, asyncResult));
        return asyncResult;
    }

    /// <summary>
    /// Only the array lookup is started and finished on the calling thread. The collection-change
    /// subscription itself completes through OnSubscribe, except in the not-found case, which
    /// completes before this method returns.
    /// </summary>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback asyncCallback, object state)
    {
        var asyncResult = new AsyncResult<StatusEntry>(asyncCallback, state);

        ValidateSpecifier(subscribeRequest.GetNodeAttribute(), node);

        var referenceNode = (IConfigurationReferenceNode)node;

        var specifier = new GetReferenceArrayByNameSpecifier(
            referenceNode.ConfigurationManager.Identifier,
            referenceNode.WorkspaceHandle,
            "factory_protection_array",
            subscribeRequest.GetCallContext());

        // Begin is given a no-op callback and End is called at once, in the usual Begin/End
        // pattern, so the array's identifier is known before the subscription specifier is built.
        var getReferenceArrayAsyncResult = referenceNode.ConfigurationManager.BeginGetReferenceArrayByName(specifier, ar => { }, null);
        var getReferenceArrayResult = referenceNode.ConfigurationManager.EndGetReferenceArrayByName(getReferenceArrayAsyncResult);
        var status = getReferenceArrayResult.Status;

        // There are three outcomes. On success the subscription continues asynchronously. When the
        // array is missing, the request completes at once with a NotApplicable status. Any other
        // failure is thrown from this method rather than being reported through the AsyncResult.
        if (status.IsSuccessful)
        {
            // The subscription targets the Elements attribute of the protection array, so it
            // reports changes to which references the array holds. System id, index, publishing,
            // tag and context are passed through from the request unchanged.
            var subscribeSpecifier = new SubscribeCollectionChangeSpecifier(
                subscribeRequest.GetSystemId(),
                getReferenceArrayResult.ReferenceArray.Identifier,
                referenceNode.WorkspaceHandle,
                AttributeKeyword.Elements,
                subscribeRequest.GetIndex(),
                subscribeRequest.GetPublishing(),
                subscribeRequest.GetTag(),
                subscribeRequest.GetCallContext());

            // The specifier goes into the state so that OnSubscribe can reuse its call context
            // when it creates the publish handler.
            referenceNode.ConfigurationManager.BeginSubscribeCollectionChange(
                subscribeSpecifier,
                this.OnSubscribe,
                new Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>(referenceNode, asyncResult, subscribeSpecifier));
        }
        else if (status.StatusData is CommonStatus && (CommonStatus)status.StatusData == CommonStatus.ConfigurationReferenceArrayNotFound)
        {
            var subscribeResult = new StatusEntry();
            subscribeResult.SetStatus(new Status(CommonStatus.NotApplicable));
            // The last argument marks this completion as synchronous, since no configuration
            // subscription was started.
            asyncResult.SetAsCompleted(subscribeResult, null, true);
        }
        else
        {
            throw new StatusException(getReferenceArrayResult.Status, String.Format("Fail to read IsFactoryProtectedVariable of Attribute {0} from configuration manager for node {1}, having browse path{2}", "IsFactoryProtectedVariable", referenceNode.BrowseName, referenceNode.BrowsePath));
        }

        return asyncResult;
    }

    /// <summary>
    /// outboundSubscription is expected to be the handle built by OnSubscribe. Its response is a
    /// SubscriptionSet holding one configuration subscription id, and that id is what gets
    /// cancelled.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState outboundSubscription, CallContext context, AsyncCallback asyncCallback, object state)
    {
        var asyncResult = new AsyncResult<StatusHolder>(asyncCallback, state);

        var subscriptions = outboundSubscription.GetResponse().GetSubscriptionIds().ToList();

        ValidateSpecifier(attributeName, node);

        // OnSubscribe always stores a list of exactly one id. Any other count means the handle did
        // not come from this provider's subscribe path.
        if(subscriptions.Count() != 1)
        {
            throw new ArgumentException(string.Format("Unsuscribe with count of subscriptions {0} is invalid. It should always be one", subscriptions.Count()), "outBoundSubscription");
        }

        var referenceNode = (IConfigurationReferenceNode)node;

        var specifier = new UnsubscribeSpecifier(subscriptions.First(), context);

        referenceNode.ConfigurationManager.BeginUnsubscribe(specifier, this.OnUnsubscribe, new Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>(referenceNode, asyncResult));
        return asyncResult;
    }

    /// <summary>
    /// The cast requires the IAsyncResult returned by BeginReadAttributes. A result from the
    /// subscribe or unsubscribe methods has a different generic type and fails the cast.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    public IEnumerable<string> GetReadableAttributes()
    {
        return this.readableAttributes;
    }

    /// <summary>
    /// Gives the same single name as the readable list, but builds a new list on each call.
    /// </summary>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return new List<string>() { "IsFactoryProtectedVariable" };
    }

    /// <summary>
    /// Runs when the array lookup started by BeginReadAttributes finishes. It always produces
    /// exactly one AttributeReadResult. On failure that result holds the status and false, so a
    /// failed read arrives as a result instead of an exception from this callback.
    /// </summary>
    private void OnGetReferenceArray(IAsyncResult result)
    {
        var asyncState = (Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)result.AsyncState;
        var referenceNode = asyncState.Item1;
        var context = asyncState.Item2;
        var asyncResult = asyncState.Item3;

        var attributeResult = new AttributeReadResult();
        try
        {
            // End is called inside the try so that a failure from the configuration manager is
            // turned into a status on the result.
            var getReferenceArrayResult = referenceNode.ConfigurationManager.EndGetReferenceArrayByName(result);
            if (getReferenceArrayResult.Status.IsSuccessful)
            {
                // The array is walked in two synchronous steps on the callback thread. First the
                // Elements child is found, then that child's children are listed. A bad status
                // from either step is thrown and caught below.
                var getChildResult = Velledex.CCS.InformationModel.Fdi.ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(
                        referenceNode,
                        getReferenceArrayResult.ReferenceArray.Identifier,
                        AttributeKeyword.Elements,
                        context);

                if (!getChildResult.Status.IsSuccessful) {
                    throw new StatusException(getChildResult.Status, String.Format("Bad status attempting to GetChildByAttributeKeyword: {0} for Node {1}, with status {2}", AttributeKeyword.Elements, referenceNode.BrowsePath, getChildResult.Status));
                }

                var getChildrenReponse = Velledex.CCS.InformationModel.Fdi.ConfigurationSynchronousWrapper.GetChildren(referenceNode, getChildResult.Child, context);
                if (!getChildrenReponse.Status.IsSuccessful) {
                    throw new StatusException(getChildrenReponse.Status, String.Format("Bad status attempting to GetChildren: for Node {0}, with status {1}", referenceNode.BrowsePath, getChildrenReponse.Status));
                }

                // Each child is compared by value access key with the node's own configuration
                // reference. For example, if Elements has three children and one of them matches,
                // the value is true; with no children or no match it is false, still with a good
                // status.
                var isFactoryProtected = getChildrenReponse.Children.Any(child => child.Identifier.ValueAccessKeyEquals(referenceNode.ConfigurationReference.Identifier));
                attributeResult.Status = new Status(null, default(StatusType), true);
                attributeResult.AttributeValue = isFactoryProtected;
            }
            else
            {
                // Returns false with a good status when the array does not exist. Any other status
                // throws, and the first catch below handles it.
                attributeResult = this.CreateResultWhenReferenceArrayNotFound(referenceNode, getReferenceArrayResult.Status);
            }
        }
        catch (StatusException ex)
        {
            // Records the status carried by the exception and reports the value as not protected.
            attributeResult.Status = ex.Status;
            attributeResult.AttributeValue = false;
            var logEntry =
                new LogEntry(
                    "Status exception occured in ReadCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        catch(Exception ex)
        {
            // Any other exception is reported as UnhandledManagedException with the value false.
            attributeResult.Status = new Status(InformationModelStatus.UnhandledManagedException);
            attributeResult.AttributeValue = false;
            var logEntry =
                new LogEntry(
                    "Unhandled exception occured in ReadCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        finally
        {
            // The name is set here on every path, including after a caught exception, so the
            // single result always identifies its attribute.
            attributeResult.AttributeName = "IsFactoryProtectedVariable";
            var results = new List<AttributeReadResult>() { attributeResult };
            asyncResult.SetAsCompleted(results, null, true);
        }
    }

    /// <summary>
    /// Runs when the collection-change subscription started by BeginSubscribe finishes, and turns
    /// it into the StatusEntry returned by EndSubscribe.
    /// </summary>
    private void OnSubscribe(IAsyncResult asyncResult)
    {
        var asyncState = (Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>)asyncResult.AsyncState;
        var referenceNode = asyncState.Item1;
        var attAsyncResult = asyncState.Item2;
        var specifier = asyncState.Item3;
        var colChangeResult = new StatusEntry();
        try
        {
            var subscribeResult = referenceNode.ConfigurationManager.EndSubscribeCollectionChange(asyncResult);
            if (subscribeResult.Status.IsSuccessful)
            {
                // The single configuration subscription id is wrapped in a list so the returned
                // handle can be passed back to BeginUnsubscribe later.
                var aggregateSubscription = new SubscriptionSet();
                aggregateSubscription.SetSubscriptionIds(new List<SubscriptionId>() { subscribeResult.SubscriptionId });

                // The handler is created for PublishActivity with the context of the original
                // subscribe request.
                var publishHandler = this.publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), specifier.Context);

                var successResult = new StatusEntry();
                // The good status keeps the configuration manager's own status inside it.
                successResult.SetStatus(new Status(null, default(StatusType), subscribeResult.Status, true));

                // The handle is what BeginUnsubscribe later reads. Its response holds the
                // subscription ids, its request holds the publish handler, and it is marked not
                // complete because the subscription stays open.
                var handle = new OperationState();
                handle.SetResponse(aggregateSubscription);
                handle.SetRequest(publishHandler);
                handle.SetIsComplete(false);
                successResult.SetState(handle);

                colChangeResult = successResult;
            }
            else
            {
                // On a failed subscribe no handle is attached, so there is nothing for a later
                // unsubscribe to use.
                colChangeResult.SetStatus(subscribeResult.Status);
                colChangeResult.SetState(null);
            }
        }
        catch (StatusException ex)
        {
            // After an exception only the status is set, and the StatusEntry created at the top is
            // the one returned.
            colChangeResult.SetStatus(ex.Status);
            var logEntry =
                new LogEntry(
                    "Status exception occured in SubscribeCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        catch (Exception ex)
        {
            colChangeResult.SetStatus(new Status(InformationModelStatus.UnhandledManagedException));
            var logEntry =
                new LogEntry(
                    "Unhandled exception occured in SubscribeCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        finally
        {
            // Runs on every path, so EndSubscribe receives either a handle or a failure status.
            attAsyncResult.SetAsCompleted(colChangeResult, null, true);
        }
    }

    /// <summary>
    /// Runs when the configuration unsubscribe finishes and turns its status into the StatusHolder
    /// returned by EndUnsubscribe.
    /// </summary>
    private void OnUnsubscribe(IAsyncResult asyncResult)
    {
        var asyncState = (Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>)asyncResult.AsyncState;
        var referenceNode = asyncState.Item1;
        var attAsyncResult = asyncState.Item2;

        var colChangeResult = new StatusHolder();
        try
        {
            var unSubscribeResult = referenceNode.ConfigurationManager.EndUnsubscribe(asyncResult);
            if (unSubscribeResult.Status.IsSuccessful)
            {
                // On success the configuration manager's status is wrapped inside a good status.
                // On failure it is passed on as it is.
                colChangeResult.SetStatus(new Status(null, default(StatusType), unSubscribeResult.Status, true));
            }
            else
            {
                colChangeResult.SetStatus(unSubscribeResult.Status);
            }

        }
        catch (StatusException ex)
        {
            colChangeResult.SetStatus(ex.Status);
            var logEntry =
                new LogEntry(
                    "Status exception occured in UnsubscribeCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        catch (Exception ex)
        {
            // Exceptions other than StatusException are reported as UnhandledManagedException, the
            // same mapping used by the read and subscribe callbacks.
            colChangeResult.SetStatus(new Status(InformationModelStatus.UnhandledManagedException));
            var logEntry =
                new LogEntry(
                    "Unhandled exception occured in UnsubscribeCallback",
                    new List<string>() { "General", "Information Model" },
                    null,
                    System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", referenceNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "IsFactoryProtectedVariable");
            logEntry.ExtendedProperties.Add("Exception", ex);
        }
        finally
        {
            // Completing in finally means EndUnsubscribe receives a status even when ending the
            // configuration call throws.
            attAsyncResult.SetAsCompleted(colChangeResult, null, true);
        }
    }

    /// <summary>
    /// Called only from OnGetReferenceArray after a failed array lookup. In the not-found case it
    /// returns a finished result that already carries the attribute name.
    /// </summary>
    private AttributeReadResult CreateResultWhenReferenceArrayNotFound(IConfigurationReferenceNode referenceNode, Status status)
    {
        switch (status.StatusData)
        {
            // A missing protection array is not an error on read: the variable is then reported as
            // not factory protected (false) with a good status. Any other failure status is rethrown
            // and reaches the read callback's handler, which reports false.
            case CommonStatus.ConfigurationReferenceArrayNotFound:
                var result = new AttributeReadResult();
                result.Status = new Status(null, default(StatusType), true);
                result.AttributeName = "IsFactoryProtectedVariable";
                result.AttributeValue = false;
                return result;
            default:
                throw new StatusException(status, String.Format("Fail to read value of Attribute {0} from configuration manager for node {1}, having browse path{2}", "IsFactoryProtectedVariable", referenceNode.BrowseName, referenceNode.BrowsePath));
        }
    }

    /// <summary>
    /// The name must match IsFactoryProtectedVariable exactly, so a different letter case is
    /// rejected. Null or empty is checked first so that it gets its own message. The node is used
    /// only for its browse name in the error text.
    /// </summary>
    private static void ValidateSpecifier(string attribute, INode referenceNode)
    {
        if (string.IsNullOrEmpty(attribute))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }

        if (attribute != "IsFactoryProtectedVariable")
        {
            throw new ArgumentException(string.Format("Attribute {0} does not exists for the IsFactoryProtected attribute provider for node {1}", attribute, referenceNode.BrowseName));
        }
    }
}

/*
 * Answers read, write, subscribe and unsubscribe requests for resource axis nodes, and finishes
 * each one before it returns. Each Begin method first checks the attribute name against one of the
 * two name lists, then checks that the node is a ResourceAxisNode; if the node is not one, it
 * throws a StatusException. It then wraps a result that is already complete in an AsyncResult, and
 * the matching End method casts it back and calls EndInvoke. Reads return Success with null
 * values, writes report Success without using any value, subscribe reports NotSupported and
 * unsubscribe reports NotImplemented.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

public class DefaultResourceAxisAttributeProvider : IAttributeProvider, IAttributeWriter, ISubscriptionProvider
{
    /// <summary>
    /// All four Begin methods use this text when the node is not a ResourceAxisNode.
    /// </summary>
    private const string NotResourceAxisNodeMessage = "Resource Axis Default Attribute provider must be attached to a ResourceAxisNode.";

    /// <summary>
    /// These names are also the subscribable list, and they are the list that subscribe and
    /// unsubscribe requests are checked against.
    /// </summary>
    private readonly List<string> readableAttributes = new List<string>
    {
        "ViewMin",
        "ViewMax",
        "Label",
        "Help",
        "Scaling"
    };
    /// <summary>
    /// Only the view range names are accepted for writing, so Label, Help and Scaling can be read
    /// but not written.
    /// </summary>
    private readonly List<string> writableAttributes = new List<string>
    {
        "ViewMax",
        "ViewMin"
    };

    public IEnumerable<string> GetReadableAttributes() => this.readableAttributes;

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The name check runs before the node-type check, for reads and for every other Begin
        // method.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, this.readableAttributes);
        if (!(internalReadSpecifier.Node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }

        var attributeReadResults = new List<AttributeReadResult>();
        // One result is made for each requested name, in request order, so a repeated name gives
        // repeated entries and an empty name list gives an empty result.
        foreach (string attributeName in internalReadSpecifier.AttributeNames)
        {
            attributeReadResults.Add(new AttributeReadResult
            {
                AttributeName = attributeName,
                Status = new Status(StatusCodes.CommonStatus.Success),
                AttributeValue = null
            });
        }
        AsyncResult<IEnumerable<AttributeReadResult>> result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // The result is completed here, before it is returned, so no work is left for a later
        // time.
        result.SetAsCompleted(attributeReadResults, null, true);
        return result;
    }

    /// <summary>
    /// The cast only works on a result from BeginReadAttributes; any other IAsyncResult throws
    /// InvalidCastException.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

    public IEnumerable<string> GetWritableAttributes() => this.writableAttributes;

    public IAsyncResult BeginWriteAttribute(NodeRequest attributeWriteSpecifier, AsyncCallback callback, object state)
    {
        // The request's value is never read; an accepted name like ViewMax gets a Success result
        // and nothing else happens.
        AttributeProviderHandler.CheckAttributeExists(attributeWriteSpecifier.GetName(), attributeWriteSpecifier.GetNode(), this.writableAttributes);
        if (!(attributeWriteSpecifier.GetNode() is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<AttributeWriteResult> result = new AsyncResult<AttributeWriteResult>(callback, state);
        result.SetAsCompleted(new AttributeWriteResult
        {
            AttributeName = attributeWriteSpecifier.GetName(),
            Status = new Status(StatusCodes.CommonStatus.Success)
        }, null, true);

        return result;
    }

    public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult) => ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();

    /// <summary>
    /// Subscribable names are the same list as the readable ones.
    /// </summary>
    public IEnumerable<string> GetSubscribableAttributes() => this.readableAttributes;

    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.CheckAttributeExists(subscribeRequest.GetNodeAttribute(), node, this.readableAttributes);
        if (!(node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<StatusEntry> result = new AsyncResult<StatusEntry>(callback, state);
        var subscribeResult = new StatusEntry();
        // The refusal comes back as a status inside a completed result rather than as an
        // exception.
        subscribeResult.SetStatus(new Status(StatusCodes.CommonStatus.NotSupported));
        result.SetAsCompleted(subscribeResult, null, true);

        return result;
    }

    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext, AsyncCallback callback, object state)
    {
        // The attribute name is checked against the readable attributes.
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this.readableAttributes);
        if (!(node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<StatusHolder> result = new AsyncResult<StatusHolder>(callback, state);
        var unsubscribeResult = new StatusHolder();
        // Unsubscribe reports NotImplemented, while subscribe reports NotSupported.
        unsubscribeResult.SetStatus(new Status(StatusCodes.CommonStatus.NotImplemented));
        result.SetAsCompleted(unsubscribeResult, null, true);
        return result;
    }

    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
}

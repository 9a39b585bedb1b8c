using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Collections.Generic;

/// <summary>
/// Attribute provider for ResourceAxisNode. Reads and writes of the listed attributes complete
/// synchronously with Success but carry no value and store nothing.
/// </summary>
public class DefaultResourceAxisAttributeProvider : IAttributeProvider, IAttributeReader2, IAttributeReader
{
    private const string NotResourceAxisNodeMessage = "Resource Axis Default Attribute provider must be attached to a ResourceAxisNode.";

    private readonly List<string> readableAttributes = new List<string>
    {
        "ViewMin",
        "ViewMax",
        "Label",
        "Help",
        "Scaling"
    };
    private readonly List<string> writableAttributes = new List<string>
    {
        "ViewMax",
        "ViewMin"
    };

    public IEnumerable<string> GetReadableAttributes() => this.readableAttributes;

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The attribute-name check runs before the node-type check, so an unknown name is rejected
        // by the handler even when the node is also the wrong kind.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeRequests, internalReadSpecifier.Node, this.readableAttributes);
        // Every entry point accepts only ResourceAxisNode and throws InvalidNode otherwise, rather
        // than returning a failed result.
        if (!(internalReadSpecifier.Node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }

        var attributeReadResults = new List<AttributeReadResult>();
        // One result per requested name, in request order; an empty request yields an empty result
        // list.
        foreach (string attributeName in internalReadSpecifier.AttributeRequests)
        {
            attributeReadResults.Add(new AttributeReadResult
            {
                AttributeName = attributeName,
                Status = new Status(StatusCodes.CommonStatus.Success),
                AttributeValue = null
            });
        }
        AsyncResult<IEnumerable<AttributeReadResult>> result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // Completed synchronously, so the callback runs on the calling thread before this method
        // returns.
        result.SetAsCompleted(attributeReadResults, null, true);
        return result;
    }

    /// <summary>
    /// The cast requires a handle returned by BeginReadAttributes; any other IAsyncResult throws
    /// InvalidCastException.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult) => ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();

    public IEnumerable<string> GetWritableAttributes() => this.writableAttributes;

    public IAsyncResult BeginWriteAttribute(IAttributeWriteSpecifier attributeWriteSpecifier, AsyncCallback callback, object state)
    {
        // Only ViewMax and ViewMin are writable; Label, Help and Scaling are read-only here.
        AttributeProviderHandler.CheckAttributeExists(attributeWriteSpecifier.AttributeName, attributeWriteSpecifier.Node, this.writableAttributes);
        if (!(attributeWriteSpecifier.Node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<AttributeWriteResult> result = new AsyncResult<AttributeWriteResult>(callback, state);
        // The written value is discarded, yet Success is reported.
        result.SetAsCompleted(new AttributeWriteResult
        {
            AttributeName = attributeWriteSpecifier.AttributeName,
            Status = new Status(StatusCodes.CommonStatus.Success)
        }, null, true);

        return result;
    }

    public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult) => ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke();

    public IEnumerable<string> GetAttributeNames() => this.readableAttributes;

    public IAsyncResult BeginInvokeOnNode(INode node, SubscribeRequest subscribeRequest, AsyncCallback callback, object state)
    {
        // Names are validated even though the subscription always completes with NotSupported.
        AttributeProviderHandler.VisitAttributeNames(subscribeRequest.AttributeNames, node, this.readableAttributes);
        if (!(node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<SubscribeResult2> result = new AsyncResult<SubscribeResult2>(callback, state);
        result.SetAsCompleted(new SubscribeResult2
        {
            Status = new Status(StatusCodes.CommonStatus.NotSupported)
        }, null, true);

        return result;
    }

    public SubscribeResult2 EndInvokeOnNode(IAsyncResult asyncResult)
    {
        return ((AsyncResult<SubscribeResult2>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginInvokeMethod(INode node, string methodName, WriteRequest writeRequest, CallContext callContext, AsyncCallback callback, object state)
    {
        // The method name is checked against the readable attributes, not against any method list.
        AttributeProviderHandler.CheckAttributeExists(methodName, node, this.readableAttributes);
        if (!(node is ResourceAxisNode))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidNode), NotResourceAxisNodeMessage);
        }
        AsyncResult<WriteResult> result = new AsyncResult<WriteResult>(callback, state);
        // Reports NotImplemented, unlike subscriptions, which report NotSupported.
        result.SetAsCompleted(new WriteResult() { Status = new Status(StatusCodes.CommonStatus.NotImplemented) }, null, true);
        return result;
    }

    public WriteResult EndInvokeMethod(IAsyncResult asyncResult)
    {
        return ((AsyncResult<WriteResult>)asyncResult).EndInvoke();
    }
}

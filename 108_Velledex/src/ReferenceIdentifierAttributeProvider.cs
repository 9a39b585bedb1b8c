/*
 * Serves the single attribute ReferenceIdentifier for a reference node by reading the identifier
 * of the node's configuration reference and returning it through the Begin/End asynchronous
 * pattern. No work is deferred: BeginReadAttributes builds the result and completes the async
 * result before returning it, and EndReadAttributes casts it back and calls EndInvoke.
 */
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using System;

public class ReferenceIdentifierAttributeProvider : IAttributeProvider
{
    private readonly List<string> _supportedAttributes = new List<string>() {"ReferenceIdentifier"};

    public IEnumerable<string> GetReadableAttributes()
    {
        return _supportedAttributes;
    }

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // Single() throws unless exactly one attribute name is requested, so a read that asks for
        // several names fails here.
        AttributeProviderHandler.CheckAttributeExists(internalReadSpecifier.AttributeNames.Single(), internalReadSpecifier.Node, this._supportedAttributes);

        var referenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;

        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        var results = new List<AttributeReadResult>
        {
            new AttributeReadResult
            {
                AttributeName = "ReferenceIdentifier",
                AttributeValue = referenceNode.ConfigurationReference.Identifier,
                Status = new Status(null, StatusType.Good, true)
            }
        };

        // The last flag is true here, while the relation provider's callbacks pass false.
        asyncResult.SetAsCompleted(results, null, true);
        return asyncResult;
    }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }
}

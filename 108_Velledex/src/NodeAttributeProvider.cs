/*
 * Reads four identity properties straight from the node, without consulting any configuration.
 * Each requested name is switched to NodeId, BrowseName, BrowsePath or TypeDefinition, and results
 * are built in request order with a success status. The list is returned as an already-completed
 * async result for EndReadAttributes to collect.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

public class NodeAttributeProvider : IAttributeProvider
{
    /// <summary>
    /// The names GetReadableAttributes reports; they match the four cases of the switch.
    /// </summary>
    private readonly List<string> _supportedAttributes = new List<string> { "BrowseName", "BrowsePath", "NodeId", "TypeDefinition" };

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        var results = new List<AttributeReadResult>();
        foreach (var attributeName in internalReadSpecifier.AttributeNames)
        {
            // A null or empty name throws ArgumentException and stops the whole read.
            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException("Attribute can not be null or empty");
            }
            var attributeResult = new AttributeReadResult();
            var status = new Status(null, StatusType.None, true);
            // Set by every switch case, while the default case throws, so value is always assigned
            // before use.
            object value;
            switch (attributeName)
            {
                case "NodeId":
                    value = internalReadSpecifier.Node.NodeId;
                    break;
                case "BrowseName":
                    value = internalReadSpecifier.Node.BrowseName;
                    break;
                case "BrowsePath":
                    value = internalReadSpecifier.Node.BrowsePath;
                    break;
                case "TypeDefinition":
                    value = internalReadSpecifier.Node.TypeDefinition;
                    break;
                default:
                    // Any unsupported name throws ArgumentException, and the results built for
                    // earlier names are discarded rather than returned.
                    throw new ArgumentException($"Attribute {attributeName} does exists for the IMS attribute provider for node {internalReadSpecifier.Node.BrowseName}");
            }
            attributeResult.AttributeName = attributeName;
            attributeResult.Status = status;
            attributeResult.AttributeValue = value;
            results.Add(attributeResult);
        }
        // Completed before it is returned, so EndReadAttributes can unwrap the list right away.
        var completedResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        completedResult.SetAsCompleted(results, null, true);
        return completedResult;
    }

    public IEnumerable<string> GetReadableAttributes() { return _supportedAttributes; }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The argument must be the object returned by BeginReadAttributes; any other IAsyncResult
        // makes the cast throw.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }
}

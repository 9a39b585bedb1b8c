/*
 * Answers attribute reads on alias nodes, where the only readable attribute is RelativeBrowsePath.
 * GetReadableAttributes advertises that one name. BeginReadAttributes builds one result per
 * requested name from the node's RelativeBrowsePath and returns an async result already marked
 * completed. EndReadAttributes unwraps the list, so it must receive the value that Begin returned.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceMenuServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Aliasing
{
    public class AliasAttributeProvider : IAttributeProvider
    {

        public IEnumerable<string> GetReadableAttributes()
        {
            return new List<string> { "RelativeBrowsePath" };
        }

        public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
        {
            var attribute = default(string);

            var attributeReadResult = default(AttributeReadResult);
            var status = default(Status);
            var value = default(object);
            // The cast happens before the loop, so a node that is not an IAliasNode fails with
            // InvalidCastException even when no attributes are requested.
            var aliasNode = (IAliasNode)internalReadSpecifier.Node;
            var results = new List<AttributeReadResult>();

            // An empty name list yields an empty result list, and a repeated name yields one
            // result per occurrence.
            foreach (var attributeToRead in internalReadSpecifier.AttributeNames)
            {
                if (string.IsNullOrEmpty(attributeToRead))
                {
                    throw new ArgumentException(String.Format("Attribute can not be null or empty"));
                }

                switch (attributeToRead)
                {
                    case "RelativeBrowsePath":
                        attribute = attributeToRead;
                        attributeReadResult = new AttributeReadResult();
                        status = new Status(null, StatusType.Good, true);
                        value = aliasNode.RelativeBrowsePath;
                        break;
                    default:
                        // An unknown name throws and discards the results gathered so far, so a
                        // read of [RelativeBrowsePath, Other] returns nothing at all.
                        throw new ArgumentException(String.Format("Attribute {0} does exists for this node {1}", attributeToRead, internalReadSpecifier.Node.BrowseName));
                }

                attributeReadResult.AttributeName = attribute;
                attributeReadResult.Status = status;
                attributeReadResult.AttributeValue = value;
                results.Add(attributeReadResult);
            }

            var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            asyncResult.SetAsCompleted(results, null, true);
            return asyncResult;
        }

        public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
        {
            return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
        }
    }
}

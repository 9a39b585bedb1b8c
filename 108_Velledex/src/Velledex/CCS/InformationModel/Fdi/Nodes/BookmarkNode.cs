/*
 * Node for a bookmark that requires a "GeneratorType" entry in its node data. It fetches the
 * bookmark value by reading one attribute, named "GetBookmark", through the inherited read
 * operation. The read is done under the access-control node's system id, and the first result is
 * turned into a BookmarkResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class BookmarkNode : BaseUidNode, DdObject, IUidSourceNode, ConfigNodeAdapter, IConfigurationReferenceOperations, IConfigurationReferenceNode, IConfigurationNode
    {
        public Type GeneratorType { get; private set; }
        
        public BookmarkNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            if (!nodeData.Data.ContainsKey("GeneratorType"))
                throw new ArgumentException($"Generator Type not found in Node Data", nameof(nodeData));

            GeneratorType = (Type)nodeData.Data["GeneratorType"];
        }

        public IAsyncResult BeginGetBookmark(Common.Contexts.CallContext context, AsyncCallback callback, object state)
        {
            // One attribute is requested, so the End method reads only the first entry of the
            // result list.
            List<string> attributes = new List<string>() { "GetBookmark" };
            return this.BeginRead(attributes, AccessControlNode.SystemId, context, callback, state);
        }

        public BookmarkResult EndGetBookmark(IAsyncResult asyncResult)
        {
            // First() throws if the read returns no results, and the cast to string fails if the
            // value is something other than a string or null.
            var attributeResultList = this.EndRead(asyncResult).First();
            return new BookmarkResult()
            {
                Status = attributeResultList.Status,
                BookmarkValue = (string)attributeResultList.AttributeValue
            };

        }

    }
}

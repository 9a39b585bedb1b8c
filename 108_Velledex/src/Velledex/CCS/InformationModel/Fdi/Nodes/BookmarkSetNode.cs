/*
 * Node grouping bookmarks that reads its view from the "ViewNodeKey" entry of node data. It reads
 * its workspace handle from the "WorkspaceId" entry. A missing entry throws ArgumentException, and
 * a value of the wrong type fails at the cast. It has no other members, so both values are fixed
 * once the node is built.
 */
using System;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class BookmarkSetNode : BaseNode, ConfigurationAwareNode
    {
        public IViewNode View { get; private set; }
        
        public WorkspaceHandle WorkspaceHandle { get; private set; }

        public BookmarkSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            if (!nodeData.Data.ContainsKey("ViewNodeKey"))
                throw new ArgumentException(string.Format("ViewNode not found in Node Data"), nameof(nodeData));

            View = (IViewNode)nodeData.Data["ViewNodeKey"];

            // The key is "WorkspaceId" even though the stored value must be a WorkspaceHandle;
            // node data built with the handle under another key is rejected here.
            if (!nodeData.Data.ContainsKey("WorkspaceId"))
                throw new ArgumentException(string.Format("WorkspaceHandle not found in Node Data"), nameof(nodeData));

            WorkspaceHandle = (WorkspaceHandle)nodeData.Data["WorkspaceId"];
        }
    }
}

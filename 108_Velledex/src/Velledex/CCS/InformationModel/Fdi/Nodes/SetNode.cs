/*
 * Base class for set nodes: each one must receive an ITopologyElementNode under the
 * "TopologyElement" key of its node data. Subclasses such as BlockSetNode therefore fail with
 * ArgumentException when built without that entry.
 */
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public abstract class SetNode : BaseNode, ISetNode
    {
        public ITopologyElementNode TopologyElementNode { get; private set; }
        
        protected SetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // This check runs after the base constructor, so BaseNode has already processed the
            // node data before a missing key is reported.
            if (!nodeData.Data.ContainsKey("TopologyElement"))
                throw new ArgumentException(string.Format("TopologyElementNode node key not found in NodeData"), nameof(nodeData));

            TopologyElementNode = (ITopologyElementNode)nodeData.Data["TopologyElement"];
        }
    }
}

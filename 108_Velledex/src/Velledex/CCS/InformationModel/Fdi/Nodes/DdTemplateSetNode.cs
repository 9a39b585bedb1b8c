/*
 * Wraps node data as a set node bound to one topology element, read from the node's data
 * dictionary during construction and exposed read-only afterward.
 */
namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    using Velledex.CCS.InformationModel.Framework.Common;
    using System;
    using Velledex.CCS.InformationModel.Fdi.Interfaces;

    public class DdTemplateSetNode : BaseNode, ISetNode
	{
		private ITopologyElementNode topologyElementNode;
		
		public DdTemplateSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
		{
			// A missing key fails construction with ArgumentException naming nodeData.
			if (!nodeData.Data.ContainsKey("TopologyElement"))
            {
                throw new ArgumentException($"TopologyElementNode node key not found in NodeData", nameof (nodeData));
            }
            // A stored non-null value of another type makes this cast throw InvalidCastException.
            TopologyElementNode = (ITopologyElementNode) nodeData.Data["TopologyElement"];
		}
		public ITopologyElementNode TopologyElementNode { get => topologyElementNode; private set => topologyElementNode = value; }
	}
}

/*
 * Set node for blocks that adds no members; it still requires a "TopologyElement" entry in node
 * data, because the SetNode constructor checks for it.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class BlockSetNode : SetNode, IBlockSetHolder, ISetNode
    {
        public BlockSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) 
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

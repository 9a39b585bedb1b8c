/*
 * Variable node for single-bit values that adds no members; its constructor passes every argument
 * unchanged to VariableNode, so all behaviour is inherited.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class BitVariableNode : VariableNode
    {
        public BitVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

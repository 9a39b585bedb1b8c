/*
 * A distinct node type that adds nothing to VariableNode: its constructor passes the node data and
 * the three collaborators unchanged to the base.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class IndexVariableNode : VariableNode
    {
        public IndexVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {

        }
    }
}

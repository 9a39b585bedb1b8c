using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Adds no behaviour. All construction and dependency checks come from VariableNode.
    /// </summary>
    public class BooleanVariableNode : VariableNode
    {
        public BooleanVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

/*
 * Derives a separately named type from VariableNode that adds no members beyond its constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class StringVariableNode : VariableNode
    {
        /// <summary>
        /// Hands the node data, builder and both provider managers straight to the VariableNode
        /// constructor.
        /// </summary>
        public StringVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

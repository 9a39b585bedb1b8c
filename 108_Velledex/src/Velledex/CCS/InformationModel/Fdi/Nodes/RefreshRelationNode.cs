/*
 * Configuration node with no behaviour of its own; it passes its data, builder and provider
 * managers straight to ConfigurationNode.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class RefreshRelationNode : ConfigurationNode
    {
        public RefreshRelationNode(NodeData NodeData, INodeBuilder NodeBuilder, IReferenceProviderManager ReferenceProviderManager, IAttributeProviderManager AttributeProviderManager) : base(NodeData, NodeBuilder, ReferenceProviderManager, AttributeProviderManager)
        {
        }
    }
}

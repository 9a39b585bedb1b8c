/*
 * A node type that adds nothing of its own: it passes node data, the builder and both provider
 * managers straight to ConfigurationNode and inherits all its behaviour.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ValueArrayNode : ConfigurationNode
    {
        public ValueArrayNode(NodeData nodeData, INodeBuilder builder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
          : base(nodeData, builder, referenceProviderManager, attributeProviderManager)
        {}
    }
}

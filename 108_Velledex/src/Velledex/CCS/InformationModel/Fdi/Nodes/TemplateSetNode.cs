/*
 * Node type for a template set. It adds no behaviour of its own to BaseNode and passes the node
 * data, builder and both provider managers straight to the base constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class TemplateSetNode : BaseNode
    {
        public TemplateSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Framework.Core
{
    /// <summary>
    /// The root of the address space, which the address space builds first; its children come
    /// from the reference providers registered for this node type.
    /// </summary>
    public class RootNode : BaseNode
    {
        public RootNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

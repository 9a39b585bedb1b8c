/*
 * Gives BaseResourceUidNode a concrete, separately named type that declares no members beyond its
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class ResourceUidNode : BaseResourceUidNode
    {
        /// <summary>
        /// Forwards all four dependencies unchanged to the base constructor and checks nothing
        /// itself.
        /// </summary>
        public ResourceUidNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

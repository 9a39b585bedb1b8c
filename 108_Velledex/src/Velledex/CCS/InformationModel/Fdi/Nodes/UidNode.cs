/*
 * Gives BaseUidNode a concrete, separately named type that declares no members beyond its
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UidNode : BaseUidNode
    {
        /// <summary>
        /// Forwards all four dependencies unchanged to the base constructor.
        /// </summary>
        public UidNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

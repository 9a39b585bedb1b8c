/*
 * Derives a further type from BaseUidNode that inherits all its behaviour and declares only a
 * constructor.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    public class UidRequestNode : BaseUidNode
    {
        /// <summary>
        /// Hands its four arguments, in order, to the BaseUidNode constructor.
        /// </summary>
        public UidRequestNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

/*
 * Declares an objects node that adds no members of its own to BaseNode; its constructor forwards
 * the node data, node builder and provider managers directly.
 */
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class ObjectsNode : BaseNode
    {
        public ObjectsNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

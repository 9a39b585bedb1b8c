/*
 * Declares a record node with no members beyond ConfigurationNode; its constructor passes the node
 * data, node builder and both provider managers unchanged to the base.
 */
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class RecordNode : ConfigurationNode
    {
        public RecordNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
        }
    }
}

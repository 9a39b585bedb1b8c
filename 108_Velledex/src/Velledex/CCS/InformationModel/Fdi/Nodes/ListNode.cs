/*
 * Declares a list node that adds no members to ConfigurationNode; its constructor hands the node
 * data, node builder and both provider managers straight to the base.
 */
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class ListNode : ConfigurationNode
    {
        public ListNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager) 
        {
           
        }
    }
}

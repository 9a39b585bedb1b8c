/*
 * Declares a node type that derives from BaseNode and adds nothing; its constructor passes all
 * four arguments unchanged to the base.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class DeviceSetNode:BaseNode
   {
      public DeviceSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
      {
      }
   }
}

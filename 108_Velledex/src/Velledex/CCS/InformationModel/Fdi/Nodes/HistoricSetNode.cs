/*
 * Defines a BaseNode subclass with no members of its own, so all of its behaviour is inherited
 * through the forwarded constructor arguments.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class HistoricSetNode : BaseNode
   {
      public HistoricSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
      {
      }
   }
}

/*
 * Derives from BaseViewNode without adding members; the constructor hands its node data, builder
 * and two provider managers unchanged to the base.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
   public class HistoricViewNode:BaseViewNode
   {
      public HistoricViewNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData,nodeBuilder, referenceProviderManager, attributeProviderManager)
      {
      }
   }
}

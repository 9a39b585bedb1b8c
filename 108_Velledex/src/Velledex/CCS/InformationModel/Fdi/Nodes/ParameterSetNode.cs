/*
 * ParameterSetNode adds no behavior of its own; its constructor forwards all four dependencies
 * unchanged to SetNode.
 */
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
  public class ParameterSetNode : SetNode
  {
    public ParameterSetNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
      : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
    {
    }
  }
}

/*
 * Defines a view node type that adds no behaviour of its own to BaseViewNode.
 */
namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	using Velledex.CCS.InformationModel.Framework.Common;

	public class CurrentViewNode : BaseViewNode
	{
		/// <summary>
		/// All four collaborators pass unchanged to the base constructor.
		/// </summary>
		public CurrentViewNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
		:base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
		{
		}
	}
}

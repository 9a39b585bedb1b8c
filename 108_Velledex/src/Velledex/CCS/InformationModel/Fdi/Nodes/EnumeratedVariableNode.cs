namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	using Velledex.CCS.InformationModel.Framework.Common;

	/// <summary>
	/// Represents an enumerated variable node in the fdi compliant device.
	/// </summary>
	public class EnumeratedVariableNode : VariableNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EnumeratedVariableNode"/> class.
		/// </summary>
		/// <param name="nodeData">Data of the node.</param>
		/// <param name="nodeBuilder">Node builder.</param>
		/// <param name="referenceProviderManager">Node reference provider.</param>
		/// <param name="attributeProviderManager">Node attributes provider.</param>
		public EnumeratedVariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
		{
		}
	} // End of the EnumeratedVariableNode class
} // End of the Velledex.CCS.InformationModel.Fdi.Nodes name space

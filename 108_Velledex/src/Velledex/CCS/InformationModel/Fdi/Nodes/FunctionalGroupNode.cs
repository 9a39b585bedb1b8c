namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	using Velledex.CCS.InformationModel.Framework.Common;

	/// <summary>
	/// Represents a function group node in the fdi compliant device.
	/// </summary>
	public class FunctionalGroupNode : ConfigurationNode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionalGroupNode"/> class.
		/// </summary>
		/// <param name="nodeData">Data of the node.</param>
		/// <param name="nodeBuilder">Node builder.</param>
		/// <param name="referenceProviderManager">Node reference provider.</param>
		/// <param name="attributeProviderManager">Node attributes provider.</param>
		public FunctionalGroupNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
		{
		}
	} // End of the FunctionalGroupNode class
} // End of the Velledex.CCS.InformationModel.Fdi.Nodes name space

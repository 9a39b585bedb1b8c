using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// The hierarchy contains a NonEditWorkspaceNode instance representing the NonEditWorkspace.
	/// This node contains objects of type DeviceType or derived types.
	/// 18.2 NonEditWorkspaceType
	/// </summary>
	public class NonEditWorkspaceNode : TopologyElementNode
	{
		/// <summary>
		/// Has no behaviour of its own; everything it does comes from TopologyElementNode.
		/// </summary>
		public NonEditWorkspaceNode( NodeData nodeData , INodeBuilder nodeBuilder , IReferenceProviderManager referenceProviderManager , IAttributeProviderManager attributeProviderManager  ) : base( nodeData , nodeBuilder , referenceProviderManager , attributeProviderManager )
		{
		}
	}
}

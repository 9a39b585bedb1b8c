using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// Instances define the set of plugins supported by the FDI Client.
	/// 13.2.3.4 PluginType
	/// </summary>
	public class PluginNode : ConfigurationNode
	{
		/// <summary>
		/// Adds nothing to ConfigurationNode, so plugin entries are configured like any other
		/// configuration node.
		/// </summary>
		public PluginNode( NodeData nodeData , INodeBuilder nodeBuilder , IReferenceProviderManager referenceProviderManager , IAttributeProviderManager attributeProviderManager  ) : base( nodeData , nodeBuilder , referenceProviderManager , attributeProviderManager )
		{
		}
	}
}

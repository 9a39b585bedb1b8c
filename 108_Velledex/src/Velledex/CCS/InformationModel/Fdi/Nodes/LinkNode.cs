/*
 * Builds a link node whose extra state is the menu style of its parent, read once from the node
 * data when the node is constructed. Construction fails with an ArgumentException when that entry
 * is missing.
 */
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	///The LinkNode is the class of reference used for device integration hierarchy
	///13.2.4 LinkType
	/// </summary>
	public class LinkNode : BaseUidNode, ILinkNode
	{
		/// <summary>
		/// Has a private setter and is set only in the constructor, so it keeps the value found in
		/// the node data.
		/// </summary>
		public ImsMenuStyle ParentMenuStyle { get; private set; }

		public LinkNode( NodeData nodeData , INodeBuilder nodeBuilder , IReferenceProviderManager referenceProviderManager , IAttributeProviderManager attributeProviderManager  ) : base( nodeData , nodeBuilder , referenceProviderManager , attributeProviderManager )
		{
			if ( !nodeData.Data.ContainsKey( "ParentMenuStyle" ) )
			{
				throw new ArgumentException( "ParentMenuStyle not found in Node Data" , "nodeData" );
			}

			// The stored object is cast to ImsMenuStyle, so the entry must hold a value of that
			// enum.
			ParentMenuStyle = ( ImsMenuStyle ) nodeData.Data[ "ParentMenuStyle" ];
		}
	}
}

/*
 * Node for the action set of a topology element. The constructor takes the owning element from the
 * node data, and the element is exposed read-only afterwards.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
	/// <summary>
	/// The ActionSet node belongs to a TopologyElementNode.
	/// </summary>
	public class ActionSetNode : BaseNode, IActionSetHolder
	{
		#region Data Members
		private ITopologyElementNode m_TopologyElementNode;
		#endregion
		#region Class or Structure
		public ActionSetNode(NodeData instanceInfo, INodeBuilder nb, IReferenceProviderManager rpm, IAttributeProviderManager apm) : 
			base(instanceInfo, nb, rpm, apm)
		{
			// The base constructor has already run when this check happens. A missing
			// TopologyElement key raises ArgumentException, and the cast below throws if the
			// stored value is not an ITopologyElementNode.
			if (!instanceInfo.Data.ContainsKey("TopologyElement"))
			{
				throw new ArgumentException(string.Format(
					"TopologyElementNode node key not found in NodeData",
					new object[] { }), "nodeData");
			}
			TopologyElementNode = (ITopologyElementNode)instanceInfo.Data["TopologyElement"];
		}
		#endregion
		#region Properties
		/// <summary>
		/// This is the TopologyElementNode the ActionSet belongs to.
		/// </summary>
		public ITopologyElementNode TopologyElementNode
		{
			get
			{
				return m_TopologyElementNode;
			}
			private set
			{
				m_TopologyElementNode = value;
			}
		}
		#endregion
	}
}

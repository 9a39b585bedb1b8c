/*
 * A topology element node that also carries a BlockReference.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IBlockTopologyNode:ITopologyElementNode,INode
{
	BlockReference BlockReference { get; }
}

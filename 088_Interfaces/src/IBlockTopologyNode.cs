using Velledex.VELRANEX.Configuration.Interfaces.Items.Reference;
using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Topology node that stands for a block and exposes its block reference.
/// </summary>
public interface IBlockTopologyNode:ITopologyElementNode,INode
{
	BlockReference BlockReference { get; }
}

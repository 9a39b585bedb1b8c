/*
 * A configuration node that exposes its resource menu type and the menu items as a
 * BlockReferenceState.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IResourceMenuNode:IConfigurationNode,INode
{
	ResourceMenuType ResourceMenu { get; }

	BlockReferenceState MenuItems { get; }
}

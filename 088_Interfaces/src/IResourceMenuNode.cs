using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Configuration node that carries a resource menu type and its menu items.
/// </summary>
public interface IResourceMenuNode:IConfigurationNode,INode
{
	ResourceMenuType ResourceMenu { get; }

	BlockReferenceState MenuItems { get; }
}

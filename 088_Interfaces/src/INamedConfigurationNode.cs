using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Resource menu node with a display name.
/// </summary>
public interface INamedConfigurationNode:IResourceMenuNode,IConfigurationNode,INode
{
	string DisplayName { get; }
}

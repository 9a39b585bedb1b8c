using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Resource menu node with a text description.
/// </summary>
public interface IDescribedConfigurationNode:IResourceMenuNode,IConfigurationNode,INode
{
	string Description { get; }
}

/*
 * A resource menu configuration node that also exposes a display name.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface INamedConfigurationNode:IResourceMenuNode,IConfigurationNode,INode
{
	string DisplayName { get; }
}

/*
 * A resource menu configuration node that also carries a text description.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IDescribedConfigurationNode:IResourceMenuNode,IConfigurationNode,INode
{
	string Description { get; }
}

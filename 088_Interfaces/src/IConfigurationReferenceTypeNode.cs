using System;
using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Reference node that also reports the type of reference it holds.
/// </summary>
public interface IConfigurationReferenceTypeNode:IConfigurationReferenceNode,IConfigurationNode,INode
{
	Type ReferenceType { get; }
}

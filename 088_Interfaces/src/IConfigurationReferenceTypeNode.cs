/*
 * A configuration reference node that also reports the Type of its reference.
 */
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IConfigurationReferenceTypeNode:IConfigurationReferenceNode,IConfigurationNode,INode
{
	Type ReferenceType { get; }
}

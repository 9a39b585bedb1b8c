/*
 * A node that pairs a view node with a workspace handle.
 */
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public interface IWorkspaceViewNode:INode
{
	IViewNode ViewNode { get; }

	WorkspaceHandle Workspace { get; }
}

using Velledex.VELRANEX.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.VELRANEX.InformationModel.Fdi.Interfaces;
using Velledex.VELRANEX.InformationModel.Framework.Common;

/// <summary>
/// Associates a view node with the workspace it is shown in.
/// </summary>
public interface IWorkspaceViewNode:INode
{
	IViewNode ViewNode { get; }

	WorkspaceHandle Workspace { get; }
}

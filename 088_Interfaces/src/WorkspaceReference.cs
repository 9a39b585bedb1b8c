using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// A request that refers to an item within a workspace
/// </summary>
public class WorkspaceReference : NamedItem
{
	/// <summary>
	/// Creates a new instance of the WorkspaceReference
	/// </summary>
	/// <param name="reference">the reference of the target</param>
	/// <param name="handle">the workspace containing the target</param>
	/// <param name="displayLabel">the text passed to the base request</param>
	public WorkspaceReference(Reference reference, WorkspaceHandle handle, string displayLabel) : base(displayLabel)
	{
		// The reference comes first here, unlike TypedWorkspaceReference where the display label
		// leads. Neither the reference nor the handle is null-checked, and both are read-only
		// after construction.
		TargetReference = reference;
		Workspace = handle;
	}



	/// <summary>
	/// The reference of the target
	/// </summary>
	public Reference TargetReference { get; private set; }


	/// <summary>
	/// The workspace containing the target
	/// </summary>
	public WorkspaceHandle Workspace { get; private set; }
}

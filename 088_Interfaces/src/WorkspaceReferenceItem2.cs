/*
 * A named item that pairs a reference with a workspace handle; both have private setters and are
 * assigned only by the constructor.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

public class WorkspaceReferenceItem2:NamedItem
{
	public Reference Reference { get; private set; }

	public WorkspaceHandle Workspace { get; private set; }

	public WorkspaceReferenceItem2(string name, Reference reference, WorkspaceHandle workspace)
		: base(name)
	{
		Reference = reference;
		Workspace = workspace;
	}
}

using System;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// A request that refers to a typed item within a workspace
/// </summary>
public class TypedWorkspaceReference : NamedItem
{
	/// <summary>
	/// Creates a new instance of a TypedWorkspaceReference
	/// </summary>
	/// <param name="displayLabel">the text passed to the base request</param>
	/// <param name="targetType">the .NET type of the target</param>
	/// <param name="handle">the workspace containing the target</param>
	/// <param name="reference">the reference of the target</param>
	public TypedWorkspaceReference(string displayLabel, Type targetType, WorkspaceHandle handle, Reference reference) : base(displayLabel)
	{
		// The constructor takes its parameters in a different order from WorkspaceReference, with
		// the handle before the reference. Positional calls that mix the two classes up still
		// compile if the argument types match.
		TargetType = targetType;
		// None of the three values is null-checked, and all of them are read-only after
		// construction.
		Workspace = handle;
		TargetReference = reference;
	}



	/// <summary>
	/// The reference of the target
	/// </summary>
	public Reference TargetReference { get; private set; }


	/// <summary>
	/// The workspace containing the target
	/// </summary>
	public WorkspaceHandle Workspace { get; private set; }


	/// <summary>
	/// The .NET type of the target
	/// </summary>
	public Type TargetType { get; private set; }
}

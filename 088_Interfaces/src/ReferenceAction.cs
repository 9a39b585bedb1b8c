using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// A request for an action to be performed on a referenced item
/// </summary>
public class ReferenceAction : NamedItem
{
	/// <summary>
	/// Creates a new instance of a ReferenceAction
	/// </summary>
	/// <param name="displayLabel">the text passed to the base request</param>
	/// <param name="reference">A reference representing the item (may not be specified)</param>
	/// <param name="actionType">the type of the operation to be performed by the action</param>
	public ReferenceAction(string displayLabel, Reference reference, ActionTypeEnum actionType) : base(displayLabel)
	{
		// The reference is stored without a null check, so a null reference is kept as null. The
		// private setters mean the target and action type cannot change after construction.
		TargetReference = reference;
		// The action type is stored as given, and no check ties it to whether a reference was
		// supplied.
		ActionType = actionType;
	}



	/// <summary>
	/// A reference representing the item (may not be specified, in that case will be null)
	/// </summary>
	public Reference TargetReference { get; private set; }


	/// <summary>
	/// The type of the operation to be performed by the action
	/// </summary>
	public ActionTypeEnum ActionType { get; private set; }
}

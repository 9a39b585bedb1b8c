/*
 * Names an item and records its action type, which is fixed once constructed.
 */
using Velledex.CCS.Common.Actions;

public class ActionItem:NamedItem
{
	public ActionTypeEnum ActionType { get; private set; }

	public ActionItem(string name, ActionTypeEnum actionType)
		: base(name)
	{
		ActionType = actionType;
	}
}

using System;
using Velledex.CCS.Common.Data;

/// <summary>
/// Lockable node that also reports and announces changes to its edit mode.
/// </summary>
public interface IEditableNode:ILockable
{
	void AddEditModeChanged(EventHandler<ValueChangedArgs<IEditableNode>> handler);

	void RemoveEditModeChanged(EventHandler<ValueChangedArgs<IEditableNode>> handler);

	EditModeState GetEditMode();
}

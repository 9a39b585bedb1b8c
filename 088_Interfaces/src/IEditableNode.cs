/*
 * A lockable item that also reports its edit mode and raises edit-mode change events.
 */
using System;
using Velledex.CCS.Common.Data;

public interface IEditableNode:ILockable
{
	void AddEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler);

	void RemoveEditModeChanged(EventHandler<ValueEventArgs<IEditableNode>> handler);

	EditModeState GetEditMode();
}

/*
 * Reports lock status and lets handlers subscribe to and unsubscribe from lock changes.
 */
using System;
using Velledex.CCS.Common.Data;

public interface ILockable
{
	void AddLockChanged(EventHandler<ValueEventArgs<ILockable>> handler);

	void RemoveLockChanged(EventHandler<ValueEventArgs<ILockable>> handler);

	LockStatus GetLockStatus();
}

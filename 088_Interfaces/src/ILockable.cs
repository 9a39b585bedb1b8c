using System;
using Velledex.CCS.Common.Data;

/// <summary>
/// Subscribe with AddLockChanged and unsubscribe with the same handler instance through
/// RemoveLockChanged.
/// </summary>
public interface ILockable
{
	void AddLockChanged(EventHandler<ValueChangedArgs<ILockable>> handler);

	void RemoveLockChanged(EventHandler<ValueChangedArgs<ILockable>> handler);

	LockStatus GetLockStatus();
}

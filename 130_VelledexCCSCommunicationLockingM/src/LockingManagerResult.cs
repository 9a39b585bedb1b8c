/*
 * Holds the outcome of a lock call: the device it concerns, the user context and the status. The
 * constructor checks its inputs, and the private setters keep them fixed afterwards.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

/// <summary>
/// Description:This class Represents a result returned from the ICommunicationLockingManager  method calls related to
/// communication locking,i.e. Lock,UnLock,QueryLockStatus,BreakLock method calls.
/// </summary>
namespace Velledex.CCS.Communication.LockingManager.Interfaces
{
    public class LockingManagerResult
    {
        public LockingManagerResult(SystemId deviceSid, IUserContext userContext, Status status)
        {
            // A null device or status throws before any property is set, so every built result has
            // both.
            if (deviceSid == null)
            {
                throw new ArgumentNullException("deviceSid");
            }
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }
            Device = deviceSid;
            // The user context is not checked, so it may be null.
            UserContext = userContext;
            Status = status;
        }

        public SystemId Device
        {
            get; private set;
        }

        public IUserContext UserContext
        {
            get;
            private set;
        }


        public Status Status
        {
            get; private set;
        }

    }
}

/*
 * Checks whether a device may be sent to by asking the injected locking manager for the lock
 * status of the spec's device and context. Validate returns normally only when the device is
 * unlocked or locked under the same context. A failed query, a status of the wrong type, a denied
 * lock or any other status each throw a StatusException.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Communication.Validator.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Validator.Implementation;

public class LockStatusChecker : LockAwareSenderBase
{
    /// <summary>
    /// Queried on every Validate call; the constructor guarantees it is non-null.
    /// </summary>
    private readonly ICommunicationLockingManager _lockingManager;

    public LockStatusChecker(ICommunicationLockingManager lockingManager)
    {
        if (lockingManager == null)
        {
            throw new ArgumentNullException("lockingManager");
        }

        _lockingManager = lockingManager;
    }

    public override void Validate(SpecifierBase sendSpec)
    {
        if (sendSpec == null){
            //error
            throw new ArgumentNullException("sendSpec");
        }

        // Only the device and context of the send spec are passed to the lock query.
        LockingManagerSpecifier lockSpec = new LockingManagerSpecifier(sendSpec.Device, sendSpec.Context);
        LockingManagerResult result = _lockingManager.QueryLockStatus(lockSpec);

        if (!result.Status.IsSuccessful)
        {
            string message = string.Format("error querying lock status for <{0}>", sendSpec.Device);
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.QueryingManagerError, StatusType.Error, false), message);
        }

        // The is-check is also false for a null StatusData, so a missing status gets this error
        // instead of failing at the cast below.
        if (!(result.Status.StatusData is LockingManagerStatus))
        {
            string message = string.Format("error querying lock status for <{0}>, status is not correct type", sendSpec.Device);
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.QueryingManagerError, StatusType.Error, false), message);
        }

        LockingManagerStatus lockStatus = (LockingManagerStatus)result.Status.StatusData;

        switch (lockStatus)
        {
            case LockingManagerStatus.Unlocked:
                //still good go ahead and send the request
                break;

            case LockingManagerStatus.LockedSameContext:
                //still good, go ahead and send the request;
                break;

            case LockingManagerStatus.LockedAccessDenied:
                //do not send request, return an exception
                string message = string.Format("<{0}> is locked by <{1}>", sendSpec.Device, result.UserContext);
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.CommunicationDeviceLocked, StatusType.Error, false), message);

            // Any value not matched above, such as an undefined integer cast to the enum, is
            // reported as a query error and not allowed through.
            default:
                //unknown status -> throw execption
                string errormessage = string.Format("<{0}> has an invalid status <{1}>", sendSpec.Device, lockStatus);
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.QueryingManagerError, StatusType.Error, false), errormessage);
        }
    }
}

namespace Velledex.CCS.Communication.LockingManager.Interfaces
{
    /// <summary>
    /// This class represent an CommunicationLocking class specific Status enumeration. These status can be used 
    /// for generating a LockingManagerResult through ICommunicationLockingManager. 
    /// </summary>
    /// <remarks>
    /// This is a class represents the status enumerations which will be used by CommunicationLocking class for creating a
    /// LockingManager Result.
    /// </remarks>
    public enum LockingManagerStatus
    {
        /// <summary>
        /// Default value=0-locking status is unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Default value=1-Communication is successfully unlocked.
        /// </summary>
        Unlocked,

        /// <summary>
        /// Default value=2-Communication is successfully locked by the requested user.
        /// </summary>
        Locked,

        /// <summary>
        /// Default value=3-Communication is already locked by the requested user by himself/herself.
        /// </summary>
        AlreadyLocked,

        /// <summary>
        /// Default value=4-Communication object found unlocked.
        /// </summary>
        NotLocked,

        /// <summary>
        /// Default value=5-Communication object found locked by some user who is from different station/session.
        /// </summary>
        LockedByAnotherUser,

        /// <summary>
        /// Default value=6-Attempt to Lock/Unlock/QueryLockStatus/Break a Locking Communincation fails.
        /// </summary>
        Error,

        /// <summary>
        /// Default value=7-Attempt to Break a Locking Communincation fails because there is no Locked object.
        /// </summary>
        NoLockedCommunicationToBreak,

        /// <summary>
        /// Outcome not yet decided; the locking manager starts each call with it.
        /// </summary>
        Indeterminate,

        /// <summary>
        /// Communication is locked by another user, so it is not available to the requesting user.
        /// </summary>
        UnavailablebyAnotherUser,

        /// <summary>
        /// Communication is locked by the requesting user from another concurrent process of the same user.
        /// </summary>
        LockedbyConcurrentProcesses,

        /// <summary>
        /// A Lock/UnLock/QueryLockStatus/BreakLock call failed with an unexpected exception.
        /// </summary>
        UnexpectedException,

        /// <summary>
        /// No lock was found for the device to break.
        /// </summary>
        LockNotFound,

        /// <summary>
        /// Communication is locked in the caller's own context, so its requests may go on.
        /// </summary>
        LockedSameContext,

        /// <summary>
        /// Communication is locked by another user, so the caller's requests are refused.
        /// </summary>
        LockedAccessDenied

    }
}

namespace Velledex.CCS.Communication.LockingManager.Interfaces
{
    //Locking an CommunicationManager object limits access to only the user has locked the comm object
    public interface ICommunicationLockingManager
    {
        LockingManagerResult Lock(LockingManagerSpecifier lockingSpecifier);

        LockingManagerResult UnLock(LockingManagerSpecifier lockingSpecifier);

        LockingManagerResult QueryLockStatus(LockingManagerSpecifier lockingSpecifier);

        /// <summary>
        /// Breaking a lock takes its own specifier, whose context may be null, rather than
        /// LockingManagerSpecifier.
        /// </summary>
        LockingManagerResult BreakLock(BreakingLockSpecifier breakingLockSpecifier);
    }
}

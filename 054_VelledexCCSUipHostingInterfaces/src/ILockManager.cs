/*
 * Abstracts taking and releasing a lock through specifier and result pairs, and reports whether a
 * lock is on.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using Velledex.CCS.InformationModel.Interfaces.Results;
    using Velledex.CCS.InformationModel.Interfaces.Specifiers;

    public interface ILockManager
    {
        LockResult InitLock(LockSpecifier lockSpecifier);

        UnlockResult Exitlock(UnlockSpecifier unlockSpecifier);

        bool IsLockOn();
    }
}

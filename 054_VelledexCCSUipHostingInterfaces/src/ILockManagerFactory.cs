/*
 * Produces ILockManager instances through a single parameterless Create method.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public interface ILockManagerFactory
    {
        ILockManager Create();
    }
}

/*
 * Launches a UIP from a LaunchUipSpecifier plus caller state and returns a LaunchUipResult; one
 * overload also takes a lock manager.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    using System.Threading.Tasks;

    public interface IUipLauncher
    {
        Task<LaunchUipResult> LaunchAsync(LaunchUipSpecifier launchUipSpecifier, object state);

        Task<LaunchUipResult> LaunchAsync(LaunchUipSpecifier launchUipSpecifier, object state, ILockManager internalLockManager);
    }
}

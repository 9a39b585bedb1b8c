/*
 * Produces IUipLauncher instances through a single parameterless Create method.
 */
namespace Velledex.CCS.UipHosting.Interfaces
{
    public interface IUipLauncherFactory
    {
        IUipLauncher Create();
    }
}

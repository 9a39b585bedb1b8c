/*
 * Gets the factory for main item view models, built from the given host services.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IMainItemContentBootstrapper
    {
        IMainItemViewModelFactory GetMainItemViewModelFactory(IHostServices hostServices);
    }
}

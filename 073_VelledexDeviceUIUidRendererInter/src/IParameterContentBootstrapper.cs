/*
 * Gets the parameter view model factory, built from the given host services.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IParameterContentBootstrapper
    {
        IParameterViewModelFactory GetParameterViewModelFactory(IHostServices hostServices);
    }
}

/*
 * Builds an action view model from the host services it is given.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IActionBootstrapper
    {
        IActionViewModel Bootstrap(IActionHostServices actionHostServices);
    }
}

/*
 * Registers a root navigation item view model factory for one DeviceMenu value.
 */
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IRootNavigationItemViewModelFactoryRegistration
    {
        void RegisterFactory(DeviceMenu deviceMenu, IRootNavigationItemViewModelFactory factory);
    }
}

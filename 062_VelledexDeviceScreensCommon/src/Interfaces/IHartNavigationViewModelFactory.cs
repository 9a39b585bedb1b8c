/*
 * Factory that builds a root navigation updater from one top-level functional group and a
 * device-latency flag.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IHartNavigationViewModelFactory
    {
        IRootNavigationItemViewModelUpdater CreateViewModel(ITopLevelFunctionalGroup topLevelFunctionalGroup,
            bool isHighDeviceLatency);
    }
}

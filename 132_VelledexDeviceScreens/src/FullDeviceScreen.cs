/*
 * FullDeviceScreen is a DeviceScreen subtype that adds no members or behaviour of its own. It has
 * a single constructor, which forwards every dependency it receives unchanged to the base class.
 * Any behaviour an instance shows therefore comes from DeviceScreen itself. It needs the same set
 * of services as PartialDeviceScreen, passed in the same order.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Class for full device screen.
    /// </summary>
    public class FullDeviceScreen : DeviceScreen
    {
        /// <summary>
        /// All fifteen dependencies are passed to the base constructor by position, in the order
        /// they are declared here. If DeviceScreen's constructor changes, this signature and the
        /// base call must change with it.
        /// </summary>
        public FullDeviceScreen(ILogger logger,
            IDeviceMessenger messenger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceScreenAccessServices deviceAccessServices,
            INodeSelectionListProvider nodeSelectionListProvider,
            IDeviceScreenViewModelFactory deviceScreenViewModelFactory,
            INodeModelHandlerFactory nodeModelHandlerFactory,
            SubWindowContentFactory subWindowContentFactory,
            IUipLauncherFactory uipLauncherFactory,
            IUipInformationProvider uipInformationProvider,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IDeviceTypeInfoProvider deviceTypeInfoProvider,
            IElectronicSignatureService electronicSignatureService,
            IEventAggregator eventAggregator,
            IDeviceScreenHostOptions deviceScreenHostOptions) :
            base(logger, messenger, errorHandler,
            deviceAccessServices, nodeSelectionListProvider,
            deviceScreenViewModelFactory,
            nodeModelHandlerFactory,
            subWindowContentFactory,
            uipLauncherFactory,
            uipInformationProvider,
            deviceConnectionStatusServiceAdministrator,
            deviceTypeInfoProvider,
            electronicSignatureService,
            eventAggregator, deviceScreenHostOptions)
        {
        }
    }
}

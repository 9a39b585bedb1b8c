/*
 * PartialDeviceScreen is a DeviceScreen subtype that defines nothing beyond a constructor. That
 * constructor hands every dependency it receives straight to the base class, so all behaviour
 * comes from DeviceScreen itself. Its constructor signature is identical to FullDeviceScreen's,
 * and so is the set of services it expects.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Class for partial device screen.
    /// </summary>
    public class PartialDeviceScreen : DeviceScreen
    {
        /// <summary>
        /// The fifteen dependencies are forwarded positionally to DeviceScreen, in the same order
        /// they are declared. A change to the base constructor's parameters has to be mirrored both
        /// here and in the base call below.
        /// </summary>
        public PartialDeviceScreen(ILogger logger,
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
            base(logger,
            messenger,
            errorHandler,
            deviceAccessServices,
            nodeSelectionListProvider,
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

/*
 * View model that adds no state or behaviour of its own and relies entirely on
 * DeviceScreenBaseViewModel.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.TransferConfig
{
    public class TransferConfigParameterErrorDetailViewModel : DeviceScreenBaseViewModel
    {
        /// <summary>
        /// Both dependencies pass unchanged to the base constructor; the body does nothing else.
        /// </summary>
        public TransferConfigParameterErrorDetailViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(logger, errorHandler)
        {

        }
    }
}

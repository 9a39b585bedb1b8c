using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface to create the DeviceScreenViewModel.
    /// </summary>
    public interface IDeviceScreenViewModelFactory
    {
        /// <summary>
        /// To create empty DeviceScreenViewModel.
        /// </summary>
        /// <param name="errorHandler">IDeviceScreenErrorHandler</param>
        /// <returns>IDeviceScreenUiViewModel</returns>
        IDeviceScreenUiViewModel CreateEmptyDeviceScreenViewModel(IDeviceScreenErrorHandler errorHandler); 

        /// <summary>
        /// To create DeviceScreenViewModel.
        /// </summary>
        /// <param name="modelProvider">IDeviceModelProvider</param>
        /// <param name="mainWindowCallback">IDeviceScreenMainWindowCallback</param>
        /// <param name="firstDeviceInformation">INodeDetails</param>
        /// <returns>IDeviceScreenUiViewModel</returns>
        IDeviceScreenUiViewModel CreateDeviceScreenViewModel(IDeviceModelProvider modelProvider,
                                                             IDeviceScreenMainWindowCallback mainWindowCallback,
                                                             INodeDetails firstDeviceInformation);

        /// <summary>
        /// To create DeviceScreenViewModel.
        /// </summary>
        /// <param name="modelProvider">IDeviceModelProvider</param>
        /// <param name="mainWindowCallback">IDeviceScreenMainWindowCallback</param>
        /// <param name="firstDeviceInformation">INodeDetails</param>
        /// <returns>IDeviceScreenUiViewModel</returns>
        IDeviceScreenUiViewModel CreateDeviceConfiguratorDeviceScreenViewModel(IDeviceModelProvider modelProvider,
                                                                               IDeviceScreenMainWindowCallback mainWindowCallback,
                                                                               INodeDetails firstDeviceInformation);

        /// <summary>
        /// To create DeviceScreenViewModel.
        /// </summary>
        /// <param name="modelProvider">IDeviceModelProvider</param>
        /// <param name="mainWindowCallback">IDeviceScreenMainWindowCallback</param>
        /// <param name="firstDeviceInformation">INodeDetails</param>
        /// <param name="secondDeviceInformation">INodeDetails</param>
        /// <returns>IDeviceScreenUiViewModel</returns>
        IDeviceScreenUiViewModel CreateDeviceScreenViewModel(IDeviceModelProvider modelProvider,
                                                             IDeviceScreenMainWindowCallback mainWindowCallback,
                                                             INodeDetails firstDeviceInformation,
                                                             INodeDetails secondDeviceInformation);
    }
}

using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface used to hande errors in the Device Screens.
    /// </summary>
    public interface IDeviceScreenErrorHandler : IMessengerMember, System.IDisposable
    {
        /// <summary>
        /// Device Tag for the Device
        /// </summary>
        string DeviceTag { get; set; }

        /// <summary>
        /// Gets the exception message.
        /// </summary>
        string ExceptionMessageReThrow { get; }

        /// <summary>
        /// Clear the Error Save Details.
        /// </summary>
        void ClearSaveError();

        /// <summary>
        /// To get errors related to save content. 
        /// </summary>
        string SaveErrorDetails { get; }

        /// <summary>
        /// Handle save error and show message to user and log details to device screen error logger.
        /// </summary>
        /// <param name="saveErrorDetail">save error detail</param>
        void HandleSaveError(string saveErrorDetail);

        /// <summary>
        /// Handles an error object that was built beforehand, usually by CreateErrorDetails. This
        /// lets a caller build the details once, add to them or pass them around, and report them
        /// later. The other overloads take the class name, method name, description and disposition
        /// and report the error in a single call. Their optional content defaults to null and their
        /// display type defaults to Message. Like the other overloads, this one shows the error to
        /// the user and logs its details to the device screen error logger. Save errors follow a
        /// separate path through HandleSaveError and ClearSaveError.
        /// </summary>
        void HandleError(DeviceScreens.Interfaces.IDeviceScreenError deviceScreenError);

        /// <summary>
        /// Handle error and show message to user and log details to device screen error logger.
        /// </summary>
        void HandleError(string className, string methodName, string errorDescription,
            DeviceScreens.Interfaces.ErrorDisposition disposition = DeviceScreens.Interfaces.ErrorDisposition.Critical, DeviceScreens.Interfaces.IContent deviceScreenContent = null, 
            DeviceScreens.Interfaces.ErrorDisplayType errorDisplayType = DeviceScreens.Interfaces.ErrorDisplayType.Popup);

        /// <summary>
        /// Handle error and show message to user and log details to device screen error logger.
        /// </summary>
        void HandleError(string className, string methodName, string errorDescription, Exception exception, DeviceScreens.Interfaces.ErrorDisposition disposition = DeviceScreens.Interfaces.ErrorDisposition.Critical, 
            DeviceScreens.Interfaces.IContent deviceScreenContent = null, DeviceScreens.Interfaces.ErrorDisplayType errorDisplayType = DeviceScreens.Interfaces.ErrorDisplayType.Popup);

        /// <summary>
        /// Creates the error details object.
        /// </summary>
        DeviceScreens.Interfaces.IDeviceScreenError CreateErrorDetails(string className, string methodName, string errorDescription, Exception exception, 
            DeviceScreens.Interfaces.ErrorDisposition disposition, DeviceScreens.Interfaces.IContent deviceScreenContent = null, 
            DeviceScreens.Interfaces.ErrorDisplayType errorDisplayType = DeviceScreens.Interfaces.ErrorDisplayType.Popup);

        /// <summary>
        /// Creates the error details object.
        /// </summary>
        DeviceScreens.Interfaces.IDeviceScreenError CreateErrorDetails(string className, string methodName, string errorDescription, 
            DeviceScreens.Interfaces.ErrorDisposition disposition, DeviceScreens.Interfaces.IContent deviceScreenContent = null, 
            DeviceScreens.Interfaces.ErrorDisplayType errorDisplayType = DeviceScreens.Interfaces.ErrorDisplayType.Popup);
    }
}

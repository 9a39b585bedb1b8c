using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Lets renderers report back to the hosting screen without depending on it directly.
    /// </summary>
    public interface IHostServicesCallback
    {
        /// <summary>
        /// Sets the Boolean Edit in progress
        /// </summary>
        /// <param name="isEditInProgress">Specifies Save Button should be enabled or not</param>
        void NotifyEditInProgress(bool isEditInProgress);

        /// <summary>
        /// Notifies the Errors Occured in Renderer Methods and Properties
        /// </summary>
        /// <param name="errorNotification">Error Details</param>        
        void OnRendererError(IErrorNotification errorNotification);
    }
}

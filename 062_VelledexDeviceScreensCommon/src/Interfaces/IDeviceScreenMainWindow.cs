namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for the main window view model of a device screen
    /// </summary>
    public interface IDeviceScreenMainWindow : IModalView
    {
        /// <summary>
        /// Show the main Device Screen window.
        /// </summary>
        void ShowMainWindow();

        /// <summary>
        /// Close the main Device Screen window.
        /// </summary>
        void CloseMainWindow();
    }
}

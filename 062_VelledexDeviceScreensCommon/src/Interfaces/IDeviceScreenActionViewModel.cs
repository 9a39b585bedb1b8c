namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// ViewModel controling device actions that apply to a DeviceScreen.  Actions display
    /// as buttons in the device screen.
    /// </summary>
    public interface IDeviceScreenActionViewModel
    {
        /// <summary>
        /// Label displayed on the action button
        /// </summary>
        string ButtonLabel { get; set; }        

        /// <summary>
        /// Determines if the action button is enabled or not.
        /// </summary>
        bool EnableButton { get; set; }

        /// <summary>
        /// The DelegateCommand that is called when the button is clicked
        /// </summary>
        DelegateCommand ButtonCommand { get; }

        /// <summary>
        /// Key of the action for this DeviceScreen
        /// </summary>
        DeviceScreens.Interfaces.DeviceScreenActionKey ActionKey { get; }

        /// <summary>
        /// Method to update the action.  Does work like EnableButton and CanExecute.
        /// </summary>
        void UpdateAction();
    }
}

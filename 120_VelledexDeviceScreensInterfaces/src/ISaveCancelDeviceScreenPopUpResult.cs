namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Save/Cancel Pop up result
    /// </summary>
    /// <seealso cref="Velledex.DeviceScreens.Interfaces.IDeviceScreenPopUpResult" />
    /// <seealso cref="Velledex.DeviceScreens.Interfaces.IPopUpResult" />
    public interface ISaveCancelDeviceScreenPopUpResult : IDeviceScreenPopUpResult, IPopUpResult
    {
        /// <summary>
        /// Gets or sets the selected service reason.
        /// </summary>
        /// <value>
        /// The selected service reason.
        /// </value>
        string SelectedServiceReason
        {
            // The save reason is carried alongside InteractionResult, so callers should read it
            // together with the button the user chose.
            get;
            set;
        }
    }
}

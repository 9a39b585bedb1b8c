namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Color is an unsigned integer colour value, not a hex string.
    /// </summary>
    public interface IDisplayParameterViewModel
    {
        /// <summary>
        /// Gets the Color to be used to display the parameter value
        /// </summary>
        uint Color { get; set; }

        /// <summary>
        /// Set while the value is being loaded for the first time.
        /// </summary>
        bool IsInitializing { get; set; }
    }
}

namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// The parameter view model compare interface
    /// </summary>
    public interface IParameterCompareViewModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is parameter factory protected.
        /// </summary>
        bool IsParameterFactoryProtected { get; set; }
    }
}

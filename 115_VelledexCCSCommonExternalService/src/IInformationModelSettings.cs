namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for configuration settings.
    /// </summary>
    public interface IInformationModelSettings
    {
        /// <summary>
        /// Gets whether a private thread pool is used.
        /// </summary>
        bool UsePrivateThreadPool { get; }
    }
}

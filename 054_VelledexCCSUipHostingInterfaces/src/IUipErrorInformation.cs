namespace Velledex.CCS.UipHosting.Interfaces
{
    using Velledex.CCS.Common.Data;
    /// <summary>
    /// The UIP Error
    /// </summary>
    public interface IUipErrorInformation
    {
        /// <summary>
        /// Gets the Device Id
        /// </summary>
        SystemId SystemId { get; }

        /// <summary>
        /// Gets the Uip Instance Id
        /// </summary>
        IUipInstanceId UipInstanceId { get; }

        /// <summary>
        /// Gets the Error Codes
        /// </summary>
        UipErrorCodes ErrorCode { get; }

        /// <summary>
        /// Gets the Error Description
        /// </summary>
        string ErrorDescription { get; }
    }
}

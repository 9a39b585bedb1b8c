namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.Generic;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Parameter Model Provider
    /// </summary>
    public interface IParameterModelProvider
    {
        /// <summary>
        /// Gets all parameters.
        /// </summary>
        /// <returns>all the parameter models</returns>
        IEnumerable<IParameter> GetAllParameters();

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>parameter model</returns>
        IParameter GetParameter(ReferenceIdentifier referenceId);

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="referenceId">The reference identifier.</param>
        /// <returns>parameter model</returns>
        IParameter GetParameter(string referenceId);

        /// <summary>
        /// Gets or sets the device protocol.
        /// </summary>
        Protocol DeviceProtocol { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is resource device.
        /// </summary>
        bool IsResourceDevice { get; set; }
    }
}

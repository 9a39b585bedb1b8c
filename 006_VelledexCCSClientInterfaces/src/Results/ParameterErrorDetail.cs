using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using System;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// Contains a SingleResult<IParameter> and status indicating success or failure.
    /// </summary>
    public class ParameterErrorDetail
    {
        /// <summary>
        /// Indicates success or failure. <see cref="Status"/>
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Communication response from a write.
        /// </summary>
        public CommunicationResponse CommunicationResponse { get;private set; }

        /// <summary>
        /// Held privately and exposed only through GetParameter, so it cannot be replaced after
        /// construction.
        /// </summary>
        private readonly SingleResult<IParameter> _parameterResult;

        /// <summary>
        /// Constructor used to make a ParameterErrorDetail.
        /// </summary>
        /// <param name="status">Status of communications with the device.</param>
        /// <param name="communicationResponse">Indication of success or failure to access the communication layer. This is valid for parameter writes</param>
        /// <param name="parameterSingleResult">Result from a SingleResult<ParameterErrorDetail></param>
        public ParameterErrorDetail(Status status, CommunicationResponse communicationResponse, SingleResult<IParameter> parameterSingleResult)
        {
            // Status and the parameter result are required, but communicationResponse is not
            // checked and may be null, for example when the detail does not come from a write.
            if (status == null)
                throw new ArgumentNullException("status", "status must be valid");
            if (parameterSingleResult == null)
                throw new ArgumentNullException("parameterSingleResult", "parameterSingleResult must be valid");

            // All three values are fixed here; every property has a private setter.
            CommunicationResponse = communicationResponse;
            Status = status;
            _parameterResult = parameterSingleResult;
        }

        /// <summary>
        /// Returns the parameter object
        /// </summary>
        public SingleResult<IParameter> GetParameter()
        {
            // Returns the same instance passed to the constructor, never null.
            return _parameterResult;
        }

    }
}

using System.Collections.Generic;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Customization of a Generic access request
    /// </summary>
    public class GpeRequestData : RequestBase
    {
        /// <summary>
        /// Gets the request Header
        /// </summary>
        public string Header { get; }
        /// <summary>
        /// Gets the request data
        /// </summary>
        public List<ParameterTypeAndSize> RequestDataTypes { get; }
        /// <summary>
        /// Gets the response data
        /// </summary>
        public List<ParameterTypeAndSize> ResponseDataTypes { get; }

        /// <summary>
        /// Object constructor with param specifications
        /// </summary>
        /// <param name="header">The Header of the Request</param>
        /// <param name="requestDataTypes">The Body of the Request</param>
        /// <param name="responseDataTypes">The Body of the Response</param>
        /// <param name="requestdata">The request byte data</param>
        public GpeRequestData(string header, List<ParameterTypeAndSize> requestDataTypes, List<ParameterTypeAndSize> responseDataTypes, byte[] requestdata, uint timeoutMs = 0, uint priority = 0)
        {
            // Nothing is validated; header, type lists and payload may be null and are kept by
            // reference.
            Header = header;
            RequestDataTypes = requestDataTypes;
            ResponseDataTypes = responseDataTypes;
            // Unlike the FF parameter requests, timeout comes before priority in the parameter
            // list, so positional calls must follow this order.
            RequestData = requestdata;
            TimeoutMs = timeoutMs;
            // The default priority of 0 makes a generic request the highest priority unless a
            // value is given.
            Priority = priority;
        }
    }
}

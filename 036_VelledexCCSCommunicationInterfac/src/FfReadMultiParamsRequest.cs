using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Structure for Multiple Reads Request in Ff
    /// </summary>
    public class FfReadMultiParamsRequest : FfParamRequest
    {
        private readonly IEnumerable<FfReadParamRequest> _ffReadParamRequests;

        /// <summary>
        /// Gets list of requested parameters
        /// </summary>
        public IEnumerable<FfReadParamRequest> FfReadParamRequests => _ffReadParamRequests;

        /// <summary>
        /// customization constructor
        /// </summary>
        /// <param name="ffReadParamRequests">the list of parameters to read from the device</param>
        /// <param name="priority">priority number</param>
        /// <param name="timeoutMs">timeout of this request</param>
        public FfReadMultiParamsRequest(List<FfReadParamRequest> ffReadParamRequests, uint priority, uint timeoutMs = 0) : 
            base(ffReadParamRequests.First().ObjectIndex, ffReadParamRequests.First().SubIndex, null, priority, timeoutMs)
        {
            // The list is kept by reference; the inherited indices mirror only the first entry and
            // RequestData is always null.
            _ffReadParamRequests = ffReadParamRequests;
        }
    }
}

using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Encapsulate the Response for Multi Read or Write operations in Communication.FF protocol
    /// </summary>
    public class FfMultiResponsesData : ResponseBase
    {
        /// <summary>
        /// Gets the Response Data list for the FF device 
        /// </summary>
        public IEnumerable<FfResponseData> Responses { get; set; }

        /// <summary>
        /// Gets the list status of the responses of all operations
        /// </summary>
        public IEnumerable<Status> Statuses { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FfMultiResponsesData"/> class by default.
        /// </summary>
        public FfMultiResponsesData()
        {
            // This constructor calls the parameterless base, which also leaves ResponseData null.
            Responses = null;
            Statuses = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FfMultiResponsesData"/> class with a param by Responses
        /// </summary>
        /// <param name="responses"></param>
        /// <param name="statuses"></param>
        public FfMultiResponsesData(List<FfResponseData> responses, List<Status> statuses): base(null)
        {
            // The lists are kept by reference, not copied, so later changes by the caller show
            // through; nothing ties their lengths together.
            Responses = responses;
            Statuses = statuses;
        }        
    }
}

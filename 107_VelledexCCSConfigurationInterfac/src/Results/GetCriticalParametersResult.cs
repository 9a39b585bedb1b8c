using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Holds the status and the critical parameter references. No null check is made on either
    /// argument, so both may reach callers as null.
    /// </summary>
    public class GetCriticalParametersResult
    {
        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Collection of critical parameter references
        /// </summary>
        public IEnumerable<Reference> CriticalParameterReferences { get; private set; }

        /// <summary>
        /// Constructor taking a status and a collection of paremeter references
        /// </summary>
        /// <param name="status"></param>
        /// <param name="criticalParameterReferences"></param>
        public GetCriticalParametersResult(Status status, IEnumerable<Reference> criticalParameterReferences)
        {
            Status = status;
            // The sequence is kept as passed in, so later changes to an underlying list show
            // through CriticalParameterReferences.
            CriticalParameterReferences = criticalParameterReferences;
        }
    }
}

using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Holds the ancestor references found for a parameter. Neither argument is checked, which
    /// matches the documented possibility that References is null.
    /// </summary>
    public class GetParameterAncestorResult
    {
        /// <summary>
        /// Constructor taking a status and a collection of references
        /// </summary>
        /// <param name="status"></param>
        /// <param name="references"></param>
        public GetParameterAncestorResult(Status status, IEnumerable<Reference> references)
        {
            Status = status;
            // Stored as passed in, without copying, so the caller's sequence is what gets exposed.
            References = references;
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Collection of references; may be null
        /// </summary>
        public IEnumerable<Reference> References { get; private set; }
    }
}

using System.Collections.Generic;
using System.Diagnostics.Contracts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// Pairs the request status with the collection references it produced. Neither argument is
    /// checked for null here, so callers reading Collections or Status must handle null themselves.
    /// </summary>
    public class GetCollectionSetResult
    {
        /// <summary>
        /// Constructor taking a status and a collection of collection references
        /// </summary>
        /// <param name="status"></param>
        /// <param name="collections"></param>
        public GetCollectionSetResult(Status status, IEnumerable<Reference> collections)
        {
            // The sequence is stored as given, not copied, so a lazily built enumerable is
            // evaluated each time a caller enumerates Collections.
            Collections = collections;
            Status = status;
        }

        /// <summary>
        /// Status of the request
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Collection of collection references
        /// </summary>
        public IEnumerable<Reference> Collections { get; private set; }
    }
}

/*
 * Holds a Status and the AttributeResult entries; the constructor assigns both without checks, so
 * either may be null.
 */
using Velledex.CCS.Common.Status;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetAttributesResult
    {
        /// <summary>
        /// The sequence reference is kept as passed, so later changes to the underlying collection
        /// show through this property.
        /// </summary>
        public IEnumerable<AttributeResult> AttributeResults { get; private set; }

        public Status Status { get; private set; }

        public GetAttributesResult(Status status, IEnumerable<AttributeResult> attributeResults)
        {
            Status = status;
            AttributeResults = attributeResults;
        }
    }
}

/*
 * Holds a Status and the child references; unlike GetChildResult, the constructor checks neither
 * argument, so a null Status is accepted.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class GetChildrenResult
    {
        public Status Status { get; private set; }

        /// <summary>
        /// The sequence is stored without copying, so its contents reflect the caller's collection.
        /// </summary>
        public IEnumerable<Reference> Children { get; private set; }

        public GetChildrenResult(Status status, IEnumerable<Reference> children)
        {
            Status = status;
            Children = children;
        }
    }
}

/*
 * Holds an overall Status together with the per-variable CommitVariableResult entries, both set
 * once by the constructor.
 */
using Velledex.CCS.Common.Status;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class CommitChangesResult
    {
        public Status Status { get; private set; }

        /// <summary>
        /// The sequence reference is stored as passed, without copying or a null check, so a null
        /// argument leaves this property null.
        /// </summary>
        public IEnumerable<CommitVariableResult> CommitVariableResults { get; private set; }

        public CommitChangesResult(Status status, IEnumerable<CommitVariableResult> commitVariableResults)
        {
            Status = status;
            CommitVariableResults = commitVariableResults;
        }
    }
}

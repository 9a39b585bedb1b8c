/*
 * Reports the outcome of resuming polling for a node, with the same id, status and node properties
 * as PausePollingResult.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class ResumePollingResult : IResult
    {
        public ResumePollingResult()
        {
        }

        /// <summary>
        /// Assigns the arguments unchecked, so nulls pass through.
        /// </summary>
        public ResumePollingResult(SystemId id, Status status, Node node)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
        }

        public SystemId Id { get; set; }

        public Status Status { get; set; }

        public Node Node { get; set; }
    }
}

/*
 * Records the outcome of a lock request on a node as settable id, status and node properties
 * behind IResult.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class LockResult : IResult
    {
        public LockResult()
        {
        }

        /// <summary>
        /// Stores the three arguments unchecked; the public setters allow later changes.
        /// </summary>
        public LockResult(SystemId id, Status status, Node node)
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

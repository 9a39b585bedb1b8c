/*
 * Carries the outcome of deleting access control as a settable record of system id, status and
 * node, filled by the constructor or by the setters.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class DeleteAccessControlResult : IResult
    {
        /// <summary>
        /// Leaves every property at its default, so callers using it must set Id, Status and Node
        /// themselves.
        /// </summary>
        public DeleteAccessControlResult() { }

        public DeleteAccessControlResult(SystemId id, Status status, Node node)
        {
            Id = id;
            Status = status;
            Node = node;
        }

        public SystemId Id
        {
            get;
            set;
        }

        public Status Status
        {
            get;
            set;
        }

        public Node Node
        {
            get;
            set;
        }
    }
}

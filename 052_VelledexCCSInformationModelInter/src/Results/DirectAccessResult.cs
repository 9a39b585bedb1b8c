/*
 * Carries the outcome of a direct access request: a system id, a status and the node involved, all
 * settable after construction.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class DirectAccessResult : IResult
    {
        /// <summary>
        /// Properties keep their defaults until set, so readers should not assume Node or Status is
        /// present.
        /// </summary>
        public DirectAccessResult() { }

        public DirectAccessResult(SystemId id, Status status, Node node)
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

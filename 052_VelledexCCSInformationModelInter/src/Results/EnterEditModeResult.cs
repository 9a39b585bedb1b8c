/*
 * Carries the outcome of entering edit mode as a settable record of system id, status and node,
 * filled by constructor or setters.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class EnterEditModeResult : IResult
    {
        /// <summary>
        /// Nothing is initialised here; every property stays at its default until assigned.
        /// </summary>
        public EnterEditModeResult() { }

        public EnterEditModeResult(SystemId id, Status status, Node node)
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

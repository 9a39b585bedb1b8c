/*
 * Carries the outcome of a write: the system id and status required by IResult, plus the written
 * node and an attribute-level write result.
 */
namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;

    using InformationModel.Data;

    public class WriteResult : IResult
    {
        /// <summary>
        /// Leaves every property unset so callers can fill them through the setters.
        /// </summary>
        public WriteResult()
        {
        }

        public WriteResult(SystemId id, Status status, Node node, AttributeWriteResult result)
        {
            Id = id;
            Status = status;
            Node = node;
            this.AttributeWriteResult = result;
        }

        public SystemId Id { get; set; }

        public Status Status { get; set; }

        public Node Node { get; set; }
        public AttributeWriteResult AttributeWriteResult { get; set; }
    }
}

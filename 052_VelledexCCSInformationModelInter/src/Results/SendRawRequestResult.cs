/*
 * Holds the result of sending a raw request to a node: system id, status, node and the
 * ResponseBase response from the communication interfaces.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class SendRawRequestResult : IResult
    {
        public SendRawRequestResult()
        {
        }

        public SendRawRequestResult(SystemId id, Status status, Node node, ResponseBase response)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            this.Response = response;
        }

        public SystemId Id { get; set; }

        public Status Status { get; set; }

        public Node Node { get; set; }

        /// <summary>
        /// Stays at its default when built through the parameterless constructor, until a caller
        /// sets it.
        /// </summary>
        public ResponseBase Response { get; set; }
    }
}

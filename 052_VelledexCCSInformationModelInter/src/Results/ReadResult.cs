/*
 * Returns what a read on a node produced: the system id, a status, the node and a sequence of
 * per-attribute read results.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class ReadResult : IResult
    {
        public ReadResult()
        {
        }

        /// <summary>
        /// Keeps the sequence reference as passed, so a lazy query is evaluated again on every
        /// enumeration of AttributeReadResults.
        /// </summary>
        public ReadResult(SystemId id, Status status, Node node, IEnumerable<AttributeReadResult> readResults)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            this.AttributeReadResults = readResults;
        }

        public SystemId Id { get; set; }

        public Status Status { get; set; }

        public Node Node { get; set; }

        public IEnumerable<AttributeReadResult> AttributeReadResults { get; set; }
    }
}

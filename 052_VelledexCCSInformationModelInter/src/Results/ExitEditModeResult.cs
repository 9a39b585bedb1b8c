/*
 * Carries the outcome of leaving edit mode: a system id, a status, a node, and one commit result
 * per view. The three-argument constructor chains to the four-argument one with an empty list.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class ExitEditModeResult : IResult
    {
        /// <summary>
        /// Unlike the three-argument constructor, this leaves ViewCommitResults null until it is
        /// set.
        /// </summary>
        public ExitEditModeResult() { }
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

        public IEnumerable<ViewCommitChangesResult> ViewCommitResults
        {
            get;
            set;
        }

        public Node Node
        {
            get;
            set;
        }

        /// <summary>
        /// Passing a new empty list means callers can enumerate ViewCommitResults without a null
        /// check when no views were committed.
        /// </summary>
        public ExitEditModeResult(SystemId id, Status status, Node node)
           : this(id, status, node, new List<ViewCommitChangesResult>()) { }

        public ExitEditModeResult(SystemId id, Status status, Node node, IEnumerable<ViewCommitChangesResult> results)
        {
            Id = id;
            Status = status;
            Node = node;
            // The given sequence is stored as is, so a null argument leaves the property null.
            ViewCommitResults = results;
        }
    }
}

/*
 * Carries the outcome of a browse request as a settable record holding a system id, a status, a
 * node and its references. It is filled either by the full constructor or property by property
 * after the empty one.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class BrowseResult : IResult
    {
        public BrowseResult() { }

        public BrowseResult(SystemId id, Status status, Node node, IEnumerable<IReference> references)
        {
            Id = id;
            Status = status;
            Node = node;
            // The sequence is stored as passed, not copied, so a deferred enumerable runs again on
            // each enumeration.
            References = references;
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

        public IEnumerable<IReference> References
        {
            get;
            set;
        }
    }
}

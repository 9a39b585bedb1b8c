/*
 * Carries the outcome of reading a bookmark: a system id, a status, the node, and the bookmark
 * text. Each value comes from the constructor or a setter.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    public class GetBookmarkResult : IResult
    {
        public GetBookmarkResult() { }

        public GetBookmarkResult(SystemId id, Status status, Node node, string bookmarkValue)
        {
            Id = id;
            Status = status;
            Node = node;
            BookmarkValue = bookmarkValue;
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

        /// <summary>
        /// Holds the text exactly as passed; nothing here checks it for null, emptiness or format.
        /// </summary>
        public string BookmarkValue
        {
            get;
            set;
        }
    }
}

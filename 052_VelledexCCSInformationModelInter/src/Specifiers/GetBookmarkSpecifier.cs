using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    ///     Specifier for performing a GetBookmark operation
    /// </summary>
    public class GetBookmarkSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// The id of the request.
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// combination of the node ID for an information model node and a relative
        /// path to a specific node in data model
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// The bookmark data.
        /// </summary>
        public string BookmarkData { get; private set; }

        /// <summary>
        /// Context for validating the operation
        /// </summary>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeId">The node id of the information model node when combined with
        /// the relative path, can find a specific data item in the data model</param>
        /// <param name="relativePath">The relative path when combined with the node id, can
        /// find a specific data item in the data model.</param>
        /// <param name="bookmarkData">the client's bookmark data</param>
        /// <param name="callContext">The context for the request</param>
        /// <param name="systemId">The id of the request</param>
        public GetBookmarkSpecifier(NodeId nodeId, string relativePath, string bookmarkData, CallContext callContext, SystemId systemId)
        {


            // Inputs are checked in parameter order: node, path, bookmark, then context. The first
            // bad value decides the exception.
            if (nodeId == null)
            {
                throw new ArgumentException($"Node ID is null");
                
            }

            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException($"Relative path is null or empty");
                
            }

            // Bookmark data must be non-empty, the same rule as the path. Null and "" both throw
            // ArgumentException, but whitespace passes.
            if (string.IsNullOrEmpty(bookmarkData))
            {
                throw new ArgumentException($"Bookmark data is null or empty");
                
            }

            if (callContext == null)
            {
                // Only the context check uses ArgumentNullException. The other three checks here
                // throw plain ArgumentException.
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            // The node id and path are stored together as one NodeRelativePath.
            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };

            // The bookmark string is kept exactly as the client supplied it.
            BookmarkData = bookmarkData;
            CallContext = callContext;

            // systemId has no check here, so a null id is accepted.
            Id = systemId;

        }

    }
}

using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Used to specify information for browsing
    /// </summary>
    public class BrowseSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// System ID
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// The server path for the asset containing this property
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// The filter condition
        /// </summary>
        public IFilter Filter { get; private set; }

        /// <summary>
        /// Call Retained (Client Session) Context
        /// </summary>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Constructor without filter
        /// </summary>
        /// <param name="nodeId">Full path node id</param>
        ///<param name="relativePath">Relative path of the member to be browsed</param>
        /// <param name="callContext">Call Retained (Client Session) Context</param>
        /// <param name="systemId">System ID</param>
        public BrowseSpecifier(NodeId nodeId, string relativePath, CallContext callContext,
            SystemId systemId) : this(nodeId, relativePath, callContext, new NullFilter(), systemId)
        {
        }

        ///<summary>
        /// Constructor with filter condition
        ///</summary>
        ///<param name="nodeId">Full path node id</param>
        ///<param name="relativePath">Relative path of the member to be browsed</param>
        ///<param name="callContext">Call Retained (Client Session) Context</param>
        ///<param name="filter">Filter condition</param>
        ///<param name="systemId">System ID</param>
        public BrowseSpecifier(NodeId nodeId, string relativePath, CallContext callContext, IFilter filter, SystemId systemId)
        {
            // Checks node, path and context first, so a bad one of these throws before the filter
            // is checked, and it sets NodeRelativePath and CallContext as a side effect before
            // Filter and Id are set.
            ValidateConstructorArguments(nodeId, relativePath, callContext);
            // A null filter is rejected rather than swapped for a NullFilter; callers without a
            // filter must use the other constructor, which supplies one, so Filter is never null.
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter), "Filter cannot be null use correct constructor.");
            }
            Filter = filter;
            // The system ID is not checked here and may be null.
            Id = systemId;
        }

        /// <summary>
        /// Throws on the first failing argument in the order node, path, context; only when all
        /// pass are NodeRelativePath and CallContext assigned.
        /// </summary>
        private void ValidateConstructorArguments(NodeId nodeId, string relativePath, CallContext callContext)
        {
            if (nodeId == null)
            {
                throw new ArgumentNullException(nameof(nodeId), "Node ID is null");
            }

            // An empty relative path is rejected as well as null, so browsing always names a
            // member below the node.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty"), nameof(relativePath));
            }

            if (callContext == null)
            {
                // Passes the parameter name as a literal string, so renaming the parameter will
                // not update it.
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            NodeRelativePath = new NodeRelativePath()
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            CallContext = callContext;
        }
    }
}

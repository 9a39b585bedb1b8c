using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Used to specify full path node id and relative path for direct access apis
    /// </summary>
    public class DirectAccessSpecifier: INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// System ID
        /// </summary>
        public SystemId Id { get; private set; }
        
        /// <summary>
        /// The server path for the asset instance containing this member
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }
        
        /// <summary>
        /// Call Retained (Client Session) Context
        /// </summary>
        public CallContext CallContext { get; private set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeId">full path node Id</param>
        /// <param name="relativePath">Relative path of the member to retrieve</param>
        /// <param name="callContext">Call Retained (Client Session) Context</param>
        /// <param name="systemId">System ID</param>
        public DirectAccessSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // A null node ID raises a plain ArgumentException with no parameter name, unlike the
            // browse specifier, so callers catching ArgumentNullException will not see it.
            if (nodeId == null)
            {
                throw new ArgumentException(string.Format("Node ID is null"));
            }
            // Empty is rejected as well as null, so direct access always targets a named member
            // under the node.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty"));
            }
           
            // Checks run in the order node, path, context, so with several bad arguments the first
            // one decides the exception.
            if (callContext == null)
            {
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            // Properties are assigned only after all checks pass, so a throwing constructor leaves
            // no partial state to observe.
            NodeRelativePath = new NodeRelativePath()
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };
            CallContext = callContext;
            // The system ID is not checked and may be null.
            Id = systemId;
        }
    }
}

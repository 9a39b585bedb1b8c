using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    ///     Specifier used to exit edit mode when calling the ExitEditMode API.
    /// </summary>
    public class ExitEditModeSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// The id of the request.
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// combination of the node ID for an information model node and a relative
        /// path to a specific node in data model.
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Context for validating the operation
        /// </summary>
        public CallContext CallContext { get; private set; }

        /// <summary>
        /// Indicates why the edit mode is being exited.
        /// </summary>
        public String Reason { get; private set; }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="nodeId">The node id of the information model node when combined with
        /// the relative path, can find a specific data item in the data model</param>
        /// <param name="relativePath">The relative path when combined with the node id, can
        /// find a specific data item in the data model.</param>
        /// <param name="callContext">The context for the request</param>
        /// <param name="reason">The reason the operation is being exited</param>
        /// <param name="systemId">The id of the request</param>
        public ExitEditModeSpecifier(NodeId nodeId, string relativePath, CallContext callContext, string reason, SystemId systemId)
        {
            // Same checks as entering edit mode, in the same order. When several inputs are bad,
            // the first failing check decides which exception is thrown.
            if (nodeId == null)
            {
                throw new ArgumentException($"Node ID is null.");
                
            }

            // Only null and "" are rejected. A whitespace-only relative path is accepted as it is.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException($"Relative path is null or empty.");
            }

            if (callContext == null)
            {
                // The context check alone throws ArgumentNullException with a parameter name. The
                // node and path checks throw ArgumentException without one.
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };

            CallContext = callContext;
            // Reason is optional. Null or empty text is stored as given, unlike the path and
            // context.
            Reason = reason;

            // The request id is not validated and may be null.
            Id = systemId;

        }

    }
}

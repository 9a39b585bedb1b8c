using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;


namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    ///     Specifier for performing a Enter Edit Mode operation
    /// </summary>
    public class EnterEditModeSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Id of the request
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Combination of the node ID for an information model node and a relative
        /// path to a specific node in data model
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Context (AKA creds) for validating the operation
        /// </summary>
        public CallContext CallContext { get; private set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeId">The node id of the information model node when combined with
        /// the relative path, can find a specific data item in the data model</param>
        /// <param name="relativePath">The relative path when combined with the node id, can
        /// find a specific data item in the data model.</param>
        /// <param name="callContext">The context for the request</param>
        /// <param name="systemId">The id of the request</param>
        public EnterEditModeSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // Validation runs before any property is assigned, so a failed check throws and no
            // partly filled specifier is ever returned.
            if (nodeId == null)
            {
                throw new ArgumentException($"Node ID is null.");
            }

            // IsNullOrEmpty rejects only null and "". A whitespace-only path such as " " passes
            // and is stored as given.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException($"Relative path is null or empty.");
            }

            if (callContext == null)
            {
                // This check throws ArgumentNullException, while the node and path checks throw
                // plain ArgumentException. Callers catching by type must handle both.
                throw new ArgumentNullException("callContext", "CallContext is null");
            }

            // The node id and path are combined into one NodeRelativePath, which is what the node
            // specifier exposes.
            NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };

            CallContext = callContext;


                // systemId is never checked, so the request id may be null.
                Id = systemId;

        }

    }
}

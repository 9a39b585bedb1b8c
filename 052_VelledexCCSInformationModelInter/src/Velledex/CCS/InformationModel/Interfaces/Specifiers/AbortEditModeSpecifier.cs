namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using System;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// Class that stores the input data required to perform Abort Edit Mode delivery request.This is used by IConfiguration interfaces
    /// </summary>
    public class AbortEditModeSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Every property setter is private, so an instance cannot change after construction and
        /// the constructor's checks stay true.
        /// </summary>
        private SystemId systemId;
        private NodeRelativePath nodePath;
        private CallContext context;

        /// <summary>
        /// Gets or sets ID of system in which the action is being performed.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return systemId;
            }

            private set
            {
                systemId = value;
            }
        }

        /// <summary>
        /// Gets or sets the node ID and relative path that are used to identify or index InformationModelObject</summary>
        public NodeRelativePath NodeRelativePath
        {
            get
            {
                return this.nodePath;
            }

            private set
            {
                this.nodePath = value;
            }
        }

        /// <summary>
        /// Gets context containing information related to user credentials.
        /// </summary>
        public CallContext CallContext
        {
            get
            {
                return this.context;
            }

            private set
            {
                this.context = value;
            }
        }

        /// <summary>Initializes a new instance of the <see cref="AbortEditModeSpecifier"/> class.</summary>
        /// <param name="nodeId">ID of the node.</param>
        /// <param name="relativePath">relative path of the object.</param>
        /// <param name="callContext">context containing information related to user credentials.</param>
        /// <param name="systemId">ID of the system to which the node belongs.</param>
        public AbortEditModeSpecifier(NodeId nodeId, string relativePath, CallContext callContext, SystemId systemId)
        {
            // A null nodeId raises ArgumentException rather than ArgumentNullException, so callers
            // catching only ArgumentNullException will miss this case; ArgumentNullException
            // derives from ArgumentException, so catching the base type covers all checks here.
            if (nodeId == null)
            {
                throw new ArgumentException(string.Format("Node ID is null."));
            }

            // An empty string is rejected as well as null, so NodeRelativePath.RelativePath always
            // holds at least one character.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty."));
            }

            if (callContext == null)
            {
                throw new System.ArgumentNullException("callContext", "CallContext is null");
            }

            // The node ID and relative path are combined into one NodeRelativePath built here, so
            // callers supply the parts and never share a path object with this instance.
            this.NodeRelativePath = new NodeRelativePath { NodeId = nodeId, RelativePath = relativePath };
            this.CallContext = callContext;
            // systemId is not checked and may be null.
            this.Id = systemId;
        }
    }
}

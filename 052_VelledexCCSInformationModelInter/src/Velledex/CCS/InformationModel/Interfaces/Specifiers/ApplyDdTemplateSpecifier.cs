namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using System;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// Class that stores the input data required to perform Apply DD Template delivery request. This is used by <c>IConfiguration and IResourceConfiguration</c> interfaces.
    /// </summary>
    public class ApplyDdTemplateSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Setters are private so the template, path and context validated in the constructor
        /// cannot be replaced afterwards.
        /// </summary>
        private SystemId systemId;
        private NodeRelativePath nodePath;
        private string templateName;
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
        /// Gets template name for which DD template has to be applied.
        /// </summary>       
        public string TemplateName
        {
            get
            {
                return templateName;
            }

            private set
            {
                templateName = value;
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

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyDdTemplateSpecifier"/> class.
        /// </summary>
        /// <param name="nodeId">ID of the node.</param>
        /// <param name="relativePath">relative path of the object.</param>
        /// <param name="templateName">template name for which DD template has to be applied.</param>
        /// <param name="callContext">context containing information related to user credentials.</param>
        /// <param name="systemId">ID of the system to which the node belongs.</param>
        public ApplyDdTemplateSpecifier(NodeId nodeId, string relativePath, string templateName, CallContext callContext, SystemId systemId)
        {
            // Null nodeId and an empty path raise plain ArgumentException, while callContext and
            // templateName raise ArgumentNullException; a handler that needs all four should catch
            // ArgumentException.
            if (nodeId == null)
            {
                throw new ArgumentException(string.Format("Node ID is null."));
            }

            // An empty path is rejected as well as null.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty."));
            }

            // Checks run in this order, so when several inputs are bad the first failing one
            // decides which exception is thrown.
            if (callContext == null)
            {
                throw new System.ArgumentNullException("callContext", "CallContext is null");
            }

            // An empty templateName also raises ArgumentNullException here, not only a null one,
            // so the exception type alone does not tell null from empty.
            if (string.IsNullOrEmpty(templateName))
            {
                throw new System.ArgumentNullException("templateName", "Template Name cannot be empty.");
            }

            // The path object is built here from the checked parts, so it never holds a null node
            // ID or an empty path.
            this.NodeRelativePath = new NodeRelativePath { NodeId = nodeId, RelativePath = relativePath };
            this.TemplateName = templateName;
            this.CallContext = callContext;
            // systemId is not checked and may be null.
            this.Id = systemId;
        }
    }
}

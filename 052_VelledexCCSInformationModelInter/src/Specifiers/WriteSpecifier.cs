namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using System;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    ///  This is the Write Specifier class
    /// </summary>
    public class WriteSpecifier : INodeSpecifier, ISystemIdSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteSpecifier"/> class
        /// </summary>
        /// <param name="nodeId">Node Id</param>
        /// <param name="relativePath">Relative Path</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <param name="attributeValue">Attribute Value</param>
        /// <param name="callContext">callContext</param>
        /// <param name="systemId">System Id</param> 
        public WriteSpecifier(NodeId nodeId,
                              string relativePath,
                              string attributeName,
                              object attributeValue,
                              CallContext callContext, 
                              SystemId systemId)
        {
            // A null node id raises ArgumentException rather than ArgumentNullException, so catch
            // blocks that filter on the exact type must also handle the base type.
            if (nodeId == null)
            {
                throw new ArgumentException(string.Format("Node ID is null."));
            }

            // An empty relative path is rejected together with null, so a write always names a
            // path under the node.
            if (string.IsNullOrEmpty(relativePath))
            {
                throw new ArgumentException(string.Format("Relative path is null or empty."));
            }

            // The attribute name follows the same rule as the relative path: null and empty are
            // both refused.
            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException(string.Format("Node attribute is null or empty."));
            }

            // The attribute value and the system id are never checked, so a null value can still
            // be written.
            if (callContext == null)
            {
                throw new ArgumentNullException(nameof(callContext), "CallContext is null");
            }
            // The node id and relative path are stored together as one NodeRelativePath, which is
            // the form INodeSpecifier exposes; the node id is only reachable through this object.
            this.NodeRelativePath = new NodeRelativePath
            {
                NodeId = nodeId,
                RelativePath = relativePath
            };

            this.AttributeName = attributeName;
            this.AttributeValue = attributeValue;
            this.CallContext = callContext;
            this.Id = systemId;
        }

        /// <summary>
        /// Gets SystemId for the Specifier
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Gets NodeId for the Specifier
        /// </summary>
        public NodeRelativePath NodeRelativePath { get; private set; }

        /// <summary>
        /// Gets Attribute Name
        /// </summary>
        public string AttributeName { get; private set; }

        /// <summary>
        /// Gets Value for the relative path
        /// </summary>
        public object AttributeValue { get; private set; }

        /// <summary>
        /// Gets the CallContext for the Specifier
        /// </summary>
        public CallContext CallContext { get; private set; }
    }
}

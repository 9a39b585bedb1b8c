using System;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// UA Configuration Node Class
    /// This node is bound to a configuration reference within a workspace
    /// </summary>
    public abstract class ConfigurationNode : BaseNode, IConfigurationReferenceNode
    {        
        /// <summary>
        /// All four fields are assigned only in the constructor through private setters, so they do
        /// not change after construction.
        /// </summary>
        private IConfigurationManager configurationManager;
        private Reference configurationReference;
        private IAccessControlNode accessControlNode;
        private WorkspaceHandle workspaceHandle;

        /// <summary>
        /// Accesor property for configuration manager
        /// </summary>        
        public IConfigurationManager ConfigurationManager
        {
            get
            {
                return this.configurationManager;
            }
            private set
            {
                this.configurationManager = value;
            }
        }
        
        /// <summary>
        /// Accesor property for configuration reference
        /// </summary>        
        public Reference ConfigurationReference
        {
            get
            {
                return this.configurationReference;
            }
            private set
            {
                this.configurationReference = value;
            }
        }
        
        /// <summary>
        /// Reference to the access control node 
        /// </summary>        
        public IAccessControlNode AccessControlNode
        {
            get
            {
                return this.accessControlNode;
            }
            private set
            {
                this.accessControlNode = value;
            }
        }

        /// <summary>
        /// This value is read from the payload entry "WorkspaceId", not from an entry named after
        /// the property.
        /// </summary>
        public WorkspaceHandle WorkspaceHandle
        {
            get => workspaceHandle;
            private set => workspaceHandle = value;
        }

        /// <summary>
        /// Constructor for Configuration Node
        /// </summary>                
        /// <param name="nodeData">This contains Node specific received from the Device</param>
        /// <param name="nodeBuilder">This is to create the node </param>
        /// <param name="referenceManager">This contains information about the references to be created from this node</param>
        /// <param name="attributeProviderManager">This provides the attributes on this node</param>        
        protected ConfigurationNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceManager, IAttributeProviderManager attributeProviderManager)
           : base(nodeData, nodeBuilder, referenceManager, attributeProviderManager)
        {
            // Check if the configuration reference is not found in the nodeData
            if (nodeData.Data.ContainsKey("ConfigurationReference"))
            {
                // Entries are checked in this order and the first missing one throws. The
                // exception names only that entry, even if later ones are missing too. Only the
                // presence of each key is checked; a value of another type makes its cast throw
                // InvalidCastException.
                this.ConfigurationReference = (Reference)nodeData.Data["ConfigurationReference"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("ConfigurationReference not found in Node Data", nameof(nodeData));
            }

            // Check if the configuration manager is not found in the nodeData
            if (nodeData.Data.ContainsKey("ConfigurationManager"))
            {
                // Set the configuration manager
                this.ConfigurationManager = (IConfigurationManager)nodeData.Data["ConfigurationManager"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("ConfigurationManager not found in Node Data", nameof(nodeData));
            }

            // Check if workspace reference is not found in the nodeData
            if (nodeData.Data.ContainsKey("WorkspaceId"))
            {
                // Set the workspace handle
                this.WorkspaceHandle = (WorkspaceHandle)nodeData.Data["WorkspaceId"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException(string.Format("WorkspaceId not found in Node Data"), nameof(nodeData));
            }         

            // Check if the access control node is present            
            if (nodeData.Data.ContainsKey("AccessControlNode"))
            {
                // A cast to an interface lets a null value through. AccessControlNode can
                // therefore be null when the key exists with a null value, so callers cannot rely
                // on it being set.
                this.AccessControlNode = (IAccessControlNode)nodeData.Data["AccessControlNode"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("Access control node not found in Node Data", nameof(nodeData));
            }
        }           
    }
}

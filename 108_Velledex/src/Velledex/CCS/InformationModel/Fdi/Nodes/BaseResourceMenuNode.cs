/*
 * Serves as the common base for resource menu nodes, reading the workspace handle, access control
 * node, resource menu type, configuration manager and optional block information from the node
 * data dictionary during construction. The base node constructor runs first, then the four
 * required keys are checked in a fixed order, so a missing key throws ArgumentException before any
 * later value is read. Each value is then exposed through a public getter whose private setter is
 * only called from this constructor, so derived classes see fixed values once construction ends.
 */
using System;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Implement base handler for ResourceMenu nodes
    /// </summary>
    public abstract class BaseResourceMenuNode : BaseNode, ConfigurationNode3, IConfigurationNode
    {        
        /// <summary>
        /// Resource Menu Type instance
        /// </summary>
        private ResourceMenuType resourceMenuType;

        /// <summary>
        /// Access Control Node
        /// </summary>
        private IAccessControlNode accessControlNode;

        /// <summary>
        /// Workspace handle
        /// </summary>
        private WorkspaceHandle workspaceHandle;

        /// <summary>
        /// Block Information Key
        /// </summary>
        private BlockInfo blockInformation;

        /// <summary>
        /// Configuration Manager
        /// </summary>
        private IConfigurationManager configurationManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseResourceMenuNode"/> class.
        /// </summary>
        /// <param name="nodeData">Node Data.</param>
        /// <param name="nodeBuilder">Node Builder.</param>
        /// <param name="referenceProviderManager">Reference provider.</param>
        /// <param name="attributeProviderManager">Attribute provider.</param>
        protected BaseResourceMenuNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceProviderManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // Checks come one key at a time, so with both WorkspaceId and ConfigurationManager
            // missing, only the WorkspaceId error is reported.
            if (!nodeData.Data.ContainsKey("WorkspaceId"))
            {
                throw new ArgumentException("WorkspaceId not found in Node Data", nameof(nodeData));
            }

            // A stored value of another type makes this explicit cast throw InvalidCastException
            // rather than ArgumentException; the same holds for each cast below.
            this.WorkspaceHandle = (WorkspaceHandle)nodeData.Data["WorkspaceId"];

            if (!nodeData.Data.ContainsKey("AccessControlNode"))
            {
                throw new ArgumentException("Access control node not found in Node Data", nameof(nodeData));
            }

            // Read only after WorkspaceId has passed, so a node that fails on this key never keeps
            // its workspace handle.
            this.AccessControlNode = (IAccessControlNode)nodeData.Data["AccessControlNode"];

            if (!nodeData.Data.ContainsKey("ResourceMenuTypeKey"))
            {
                throw new ArgumentException("Resource Menu Type not found in Node Data", nameof(nodeData));
            }
                       
            // The key for the menu type is ResourceMenuTypeKey, not the property name, so callers
            // must fill the dictionary under that exact string.
            this.ResourceMenuType = (ResourceMenuType)nodeData.Data["ResourceMenuTypeKey"];

            if (!nodeData.Data.ContainsKey("ConfigurationManager"))
            {
                throw new ArgumentException("Configuration Manager not found in Node Data", nameof(nodeData));
            }

            // The last required entry; once this line is done, all four required properties hold
            // values taken from the dictionary.
            this.ConfigurationManager = (IConfigurationManager)nodeData.Data["ConfigurationManager"];

            // Block information is the only optional entry, so its absence falls back to a default
            // instead of throwing.
            if (nodeData.Data.ContainsKey("ResourceBlockInformationKey"))
            {
                this.BlockInformation = (BlockInfo)nodeData.Data["ResourceBlockInformationKey"];
            }
            else
            {
                // The cast on null picks the BlockInfo constructor that takes a BlockReference,
                // giving an entry flagged false with no block reference, so BlockInformation is
                // never left unassigned.
                this.BlockInformation = new BlockInfo(false, (BlockReference)null);
            } 
        }

        /// <summary>
        /// Gets or sets resource menu
        /// </summary>
        public ResourceMenuType ResourceMenuType
        {
            get
            {
                return this.resourceMenuType;
            }

            // Only the constructor calls this setter, so the menu type cannot change after
            // construction.
            private set
            {
                this.resourceMenuType = value;
            }
        }

        /// <summary>
        /// Gets or sets access control node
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
        /// Gets or sets workspace handle
        /// </summary>
        public WorkspaceHandle WorkspaceHandle
        {
            get
            {
                return this.workspaceHandle;
            }

            private set
            {
                this.workspaceHandle = value;
            }
        }

        /// <summary>
        /// Gets or sets resource block information
        /// </summary>
        public BlockInfo BlockInformation
        {
            get
            {
                return this.blockInformation;
            }

            private set
            {
                this.blockInformation = value;
            }
        }        

        /// <summary>
        /// Gets or sets configuration manager
        /// </summary>
        public IConfigurationManager ConfigurationManager
        {
            get
            {
                return this.configurationManager;
            }

            // Like the other setters, this is private, so derived classes can read the
            // configuration manager but cannot replace it.
            private set
            {
                this.configurationManager = value;
            }
        }
    }
}

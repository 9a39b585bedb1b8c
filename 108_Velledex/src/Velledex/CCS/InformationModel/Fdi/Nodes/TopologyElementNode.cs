using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// Defines a component node
    /// </summary>
    public abstract class TopologyElementNode : BaseNode, ITopologyElementNode
    {
        /// <summary>
        /// The workspace handle that was given to us when we were created and contain no null in its contents.
        /// </summary>
        private Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspacehandle;

        /// <summary>
        /// The View that was given to us when we were created and contain no null in its contents.
        /// </summary>
        private IViewNode view;

        /// <summary>
        /// The ReferenceIdentifier.
        /// </summary>
        private ReferenceIdentifier identifier;

        /// <summary>
        /// The workspace handle that was given to us when we were created and contain no null in its contents.
        /// </summary>
        public Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle WorkspaceHandle
        {
            get { return workspacehandle; }
            private set { workspacehandle = value; }
        }

        /// <summary>
        /// The view that was given to us when we were created and contain no null in its contents.
        /// </summary>
        public IViewNode View
        {
            get { return view; }
            private set { view = value; }
        }

        /// <summary>
        /// Gets the identifier string.
        /// </summary>
        public ReferenceIdentifier Identifier
        {
            get { return identifier; }
            private set { identifier = value; }
        }

    /// <summary>
        /// Constructs the node from the pieces needed to make it.  Not for instantiation outside this library.
        /// </summary>
        /// <param name="nodeData">The node data either built from scratch or from existing data.</param>
        /// <param name="nodeBuilder">The class used to build nodes from node data.</param>
        /// <param name="referenceProviderManager">The class used to build reference providers.</param>
        /// <param name="attributeProviderManager">The class used to build attribute providers.</param>
        protected TopologyElementNode(
            NodeData nodeData,
            INodeBuilder nodeBuilder,
            IReferenceProviderManager referenceProviderManager,
            IAttributeProviderManager attributeProviderManager) : base(nodeData, nodeBuilder, referenceProviderManager, attributeProviderManager)
        {
            // Keys are checked in this order: ViewNodeKey, WorkspaceId, ReferenceIdentifierKey.
            // The first missing one throws ArgumentException naming nodeData, after the base
            // constructor has already run.
            if (!nodeData.Data.ContainsKey("ViewNodeKey"))
            {
                throw new ArgumentException("ViewNode not found in Node Data", "nodeData");
            }

            // If a key is present but holds a value of another type, this cast fails with
            // InvalidCastException. The same holds for the two casts below.
            this.View = (IViewNode)nodeData.Data["ViewNodeKey"];

            if (!nodeData.Data.ContainsKey("WorkspaceId"))
            {
                throw new ArgumentException("WorkspaceHandle not found in Node Data", "nodeData");
            }

            this.WorkspaceHandle = (Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle)nodeData.Data["WorkspaceId"];

            if (!nodeData.Data.ContainsKey("ReferenceIdentifierKey"))
            {
                throw new ArgumentException("ReferenceIdentifierKey not found in Node Data", "nodeData");
            }

            this.Identifier = (ReferenceIdentifier)nodeData.Data["ReferenceIdentifierKey"];
        }

        /// <summary>
        /// Gets the configuration manager.
        /// </summary>
        public IConfigurationManager ConfigurationManager
        {
            // Looked up through View on every read rather than stored. View is assigned only in
            // the constructor, so this always follows that view.
            get { return this.View.ConfigurationManager; }
        }
    }
}

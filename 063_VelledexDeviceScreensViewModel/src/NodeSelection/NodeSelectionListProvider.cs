namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.NodeInformation;
    using Velledex.Utilities.Common;

    /// <summary>
    /// This is responsible for node selection list provider.
    /// </summary>
    /// <seealso cref="Velledex.DeviceScreens.Common.Interfaces.INodeSelectionListProvider" />
    public class NodeSelectionListProvider : INodeSelectionListProvider
    {
        /// <summary>
        /// The node information provider.
        /// </summary>
        private readonly INodeInformationProvider nodeInformationProvider;
        /// <summary>
        /// Data Members for Logger
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeSelectionListProvider" /> class.
        /// </summary>
        /// <param name="nodeInformationProvider">The node information provider.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when nodeInformationProvider is null
        /// </exception>
        public NodeSelectionListProvider(INodeInformationProvider nodeInformationProvider, ILogger logger)
        {
            // Check if node informartion is null
            if (nodeInformationProvider == null)
            {
                // Both dependencies are required, so later calls can use them without null checks.
                throw new ArgumentNullException("nodeInformationProvider");
            }
            // Check if logger is null
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.nodeInformationProvider = nodeInformationProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Collects the Node Information for Device Nodes
        /// </summary>
        /// <param name="deviceNodeModelHandler">Contract for DeviceNodeModelHandler</param>
        /// <returns>node Information List</returns>
        public List<INodeInformation> GetDeviceSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler)
        {
            // Check if deviceNodeModelHandler is null
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException("deviceNodeModelHandler");
            }

            List<INodeInformation> nodeInformationList = new List<INodeInformation>();

            INodeDetails node = deviceNodeModelHandler.NodeDetails;
            // Get current node information
            INodeInformation currentNode = this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.CurrentTime, deviceNodeModelHandler, ViewDataSource.Online);
            // The current entry is always first, so callers that preselect the first item get the
            // live device.
            nodeInformationList.Add(currentNode);
            INodeInformation offlineNode = null;
            try
            {
                // Get offline node information
                offlineNode = this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.OfflineTime, deviceNodeModelHandler, ViewDataSource.Offline);
            }
            catch (Exception)
            {
            }

            // The offline entry is optional: a failure while building it is swallowed and leaves
            // offlineNode null, so the list then holds only the current entry and the caller never
            // sees the error.
            if (offlineNode != null)
            {
                // If offline information is not null then add to node list
                nodeInformationList.Add(offlineNode);
            }

            return nodeInformationList;
        }

        /// <summary>
        /// Collects the Node Information for Compare From.
        /// </summary>
        /// <param name="deviceNodeModelHandler">Node Id</param>
        /// <returns>List of node Information</returns>
        public List<INodeInformation> GetCompareFromSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler)
        {
            // Check if deviceNodeModelHandler is null
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException("deviceNodeModelHandler");
            }

            // Node list
            List<INodeInformation> nodeInformationList = new List<INodeInformation>();

            INodeDetails node = deviceNodeModelHandler.NodeDetails;

            // The compare-from list holds at most one entry: the offline copy when the node is
            // viewed offline, otherwise the current device.
            var offlineSelectionEnabled = node.NodeViewDataSource == ViewDataSource.Offline;
            if (offlineSelectionEnabled)
            {
                // There is no current entry when viewing offline, so the offline entry is built in
                // its place and becomes the preselected one.
                INodeInformation currentNode = null; // do not have current, so preselect offline
                if (null == currentNode)
                {
                    try
                    {
                        // Get offline node information
                        currentNode = this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.OfflineTime, deviceNodeModelHandler, ViewDataSource.Offline);
                    }
                    catch (Exception exception)
                    {
                        // A failure building the offline entry is logged at Information level and
                        // not rethrown, so the returned list is empty in that case.
                        if (this.logger != null)
                        {
                            this.logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while creating Node list. \nException: {1}.", this.GetType().Name, exception), TraceEventType.Information));
                        }
                    }
                }

                // Only a successfully built offline entry is added; an empty list means no
                // compare-from source could be built.
                if (null != currentNode)
                    nodeInformationList.Add(currentNode);
            }
            else
            {
                // Unlike the offline branch, a failure here is not caught and reaches the caller.
                nodeInformationList.Add(this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.CurrentTime, deviceNodeModelHandler, ViewDataSource.Online));
            }
            return nodeInformationList;
        }

        /// <summary>
        /// Collects the Historic Information for Device Nodes.
        /// </summary>
        /// <param name="mainNodeDetails">Node Id</param>
        /// <param name="deviceNodeModelHandlerFactory">Contract for factory instance creator</param>
        /// <returns>List of historic node Information</returns>
        public List<INodeInformation> GetHistoricSelectionNodeInformationList(INodeDetails mainNodeDetails, IDeviceNodeModelHandlerFactory deviceNodeModelHandlerFactory)
        {
            // Check if mainNodeDetails is null
            if (mainNodeDetails == null)
            {
                throw new ArgumentNullException("mainNodeDetails");
            }

            // Check if deviceNodeModelHandlerFactory is null
            if (deviceNodeModelHandlerFactory == null)
            {
                throw new ArgumentNullException("deviceNodeModelHandlerFactory");
            }

            // List to hold Node Information
            List<INodeInformation> nodeInformationList = new List<INodeInformation>();

            // Get Historic Information List
            ICollection<IHistoricNodeInformation> historicList = this.nodeInformationProvider.GetRelatedHistoricList(mainNodeDetails.NodeSystemId);
            // A null historic list is treated as no history and yields an empty list rather than
            // an exception.
            if (historicList != null)
            {
                // Each historic record gets its own handler built from a copy of the main node
                // details, so the main node's details are never changed.
                foreach (IHistoricNodeInformation historic in historicList)
                {
                    // Create a copy of mainNodeDetails
                    INodeDetails nodeDetailsInformation = new NodeDetails
                    {
                        DeviceType = mainNodeDetails.DeviceType,
                        DeviceRevision = mainNodeDetails.DeviceRevision,
                        DeviceTag = mainNodeDetails.DeviceTag,
                        Description = mainNodeDetails.Description + "-" + historic.HistoricLabel,
                        IsSisLocked = mainNodeDetails.IsSisLocked,
                        IsHighLatency = mainNodeDetails.IsHighLatency,
                        NodeSystemId = historic.SystemId,
                        DeviceProtocol = mainNodeDetails.DeviceProtocol,
                        NodeViewDataSource = ViewDataSource.Historic,
                        DeviceConnectionStatus = mainNodeDetails.DeviceConnectionStatus
                    };

                    // Get Device model handler using factory
                    var deviceModelHandler = deviceNodeModelHandlerFactory.CreateNodeModelHandler(nodeDetailsInformation, DeviceScreenType.MainView);
                    // Because deviceModelHandler comes from the factory, overload resolution here
                    // picks the INodeModelHandler overload and builds a HistoricNodeInformation
                    // rather than a DeviceNodeInformation; it is keyed by the historic SystemId
                    // and labelled with the historic label.
                    INodeInformation historicNodeInformation = this.CreateNodeInformation(historic.SystemId, historic.HistoricLabel, deviceModelHandler, ViewDataSource.Historic);
                    nodeInformationList.Add(historicNodeInformation);
                }
            }

            return nodeInformationList;
        }

        /// <summary>
        /// Collects the Template Information for Device Nodes.
        /// </summary>
        /// <param name="deviceNodeModelHandler">Contract for DeviceNodeModelHandler</param>
        /// <returns>List of template node Information</returns>
        public List<INodeInformation> GetTemplateSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler)
        {
            // Check if deviceNodeModelHandler is null
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException("deviceNodeModelHandler");
            }

            // Node list
            List<INodeInformation> nodeInformationList = new List<INodeInformation>();
            INodeDetails node = deviceNodeModelHandler.NodeDetails;

            // The label is the current-time text, but the view source is Template, so this entry
            // reads template data.
            INodeInformation currentNode = this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.CurrentTime, deviceNodeModelHandler, ViewDataSource.Template);

            nodeInformationList.Add(currentNode);

            return nodeInformationList;
        }

        /// <summary>
        /// Collects the Node Information for Device Nodes
        /// </summary>
        /// <param name="deviceNodeModelHandler">Contract for DeviceNodeModelHandler</param>
        /// <returns>node Information List</returns>
        public List<INodeInformation> GetConventionalDeviceSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler)
        {
            // Check if deviceNodeModelHandler is null
            if (deviceNodeModelHandler == null)
            {
                throw new ArgumentNullException("deviceNodeModelHandler");
            }

            List<INodeInformation> nodeInformationList = new List<INodeInformation>();

            INodeDetails node = deviceNodeModelHandler.NodeDetails;
            // Get current node information
            INodeInformation currentNode = this.CreateNodeInformation(node.NodeSystemId, DeviceScreenResource.CurrentTime, deviceNodeModelHandler, ViewDataSource.ConventionalDevice);
            nodeInformationList.Add(currentNode);

            return nodeInformationList;
        }

        /// <summary>
        /// Creates the current node information.
        /// </summary>
        /// <param name="nodeSystemId">Node System Id of the selected node</param>
        /// <param name="nodeLabel">NodeLabel of the selected node</param>
        /// <param name="viewDataSource">View Source for current node</param>
        /// <param name="deviceNodeModelHandler">The device node model handler.</param>
        /// <returns>Returns the node information</returns>
        private INodeInformation CreateNodeInformation(SystemId nodeSystemId, string nodeLabel, IDeviceNodeModelHandler deviceNodeModelHandler, ViewDataSource viewDataSource)
        {
            // This overload takes IDeviceNodeModelHandler and builds a DeviceNodeInformation; the
            // overload with INodeModelHandler builds a HistoricNodeInformation instead, so the
            // static type of the handler argument decides which kind is created.
            return new DeviceNodeInformation(nodeSystemId, nodeLabel, viewDataSource, deviceNodeModelHandler);
        }

        /// <summary>
        /// Creates the current node information.
        /// </summary>
        /// <param name="nodeSystemId">Node System Id of the selected node</param>
        /// <param name="nodeLabel">NodeLabel of the selected node</param>
        /// <param name="viewDataSource">View Source for current node</param>
        /// <param name="deviceNodeModelHandler">The device node model handler.</param>
        /// <returns>Returns the node information</returns>
        private INodeInformation CreateNodeInformation(SystemId nodeSystemId, string nodeLabel, INodeModelHandler deviceNodeModelHandler, ViewDataSource viewDataSource)
        {
            // Reached only when the handler's static type is INodeModelHandler and not
            // IDeviceNodeModelHandler, as with handlers returned by the factory.
            return new HistoricNodeInformation(nodeSystemId, nodeLabel, deviceNodeModelHandler, viewDataSource);
        }
    }
}

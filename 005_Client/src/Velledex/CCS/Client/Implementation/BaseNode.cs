namespace Velledex.CCS.Client.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Data;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces.Results;
    using Velledex.CCS.InformationModel.Interfaces.Specifiers;

    /// <summary>
    /// BaseNode Type.
    /// Inherits from <seealso cref="Model"/>.
    /// Implements <seealso cref="IBaseNode"/> and <seealso cref="IModel"/>.
    /// </summary>
    public class BaseNode : Model, IBaseNode
    {
        /// <summary>
        /// The subscription activity manager.
        /// </summary>
        protected readonly ISubscriptionActivityManager subscriptionActivityManager;

        /// <summary>
        /// The browse path.
        /// </summary>
        private string browsePath;

        /// <summary>
        /// The browse name.
        /// </summary>
        private string browseName;

        /// <summary>
        /// The type definition.
        /// </summary>
        private BaseObjectType typeDefinition;

        /// <summary>
        /// The sync lock item.
        /// </summary>
        private readonly object syncLock;

        /// <summary>
        /// The path for the base object.
        /// </summary>
        private string nodePath;

        /// <summary>
        /// Gets the logger for the Node.
        /// </summary>
        protected ILogger Logger { get; private set; }

        /// <summary>
        /// The model id associated with the node
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Gets the logical NodeId for the node.
        /// </summary>
        public NodeId NodeId { get; private set; }

        /// <summary>
        /// Gets the BrowsePath for the node.  If the BrowsePath is not yet known, the node is read
        /// from the backend first.
        /// </summary>
        public string BrowsePath
        {
            get
            {
                // Read the node details if the BrowsePath has not been retrieved yet.
                if (string.IsNullOrEmpty(browsePath))
                {
                    // This lazy read blocks the caller on a network round trip and resolves NodeId
                    // with the path "/". It fills every identity field at once, so one miss also
                    // refreshes BrowseName and TypeDefinition. If the read fails, the getter still
                    // returns the empty value, and the next access tries again.
                    ReadNodeIdAndBrowsePath(NodeId, "/");
                }

                return browsePath;
            }

            private set
            {
                browsePath = value;
            }
        }

        /// <summary>
        /// Gets the BrowseName for the node.  If the BrowseName is not yet known, the node is read
        /// from the backend first.
        /// </summary>
        public string BrowseName
        {
            get
            {
                // Read the node details if the BrowseName has not been retrieved yet.
                if (string.IsNullOrEmpty(browseName))
                {
                    ReadNodeIdAndBrowsePath(NodeId, "/");
                }

                return browseName;
            }

            private set
            {
                browseName = value;
            }
        }

        /// <summary>
        /// Gets the TypeDefinition for the node.  If the TypeDefinition is not yet known, the node is read
        /// from the backend first.
        /// </summary>
        public BaseObjectType TypeDefinition
        {
            get
            {
                // Read the node details if the TypeDefinition has not been retrieved yet.
                if (typeDefinition == null)
                {
                    ReadNodeIdAndBrowsePath(NodeId, "/");
                }

                return typeDefinition;
            }

            private set
            {
                typeDefinition = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNode"/> class.
        /// </summary>
        /// <param name="node">
        /// The node associated with the base node.
        /// </param>
        /// <param name="activityManager">
        /// The activity Manager.
        /// </param>
        /// <param name="subscriptionActivityManager">
        /// The subscription Activity Manager.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <param name="modelContext">
        /// The model context.
        /// </param>
        /// <param name="modelId">
        /// The model id.
        /// </param>
        public BaseNode(Node node, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, SystemId modelId) 
            : base(activityManager, modelContext)
        {
            if (node == null)
            {
                // The Node constructor takes its identity from the Node as given, so later
                // property reads hit the backend only for fields that are empty or null.
                throw new ArgumentNullException("node", "Node cannot be null");
            }

            if (subscriptionActivityManager == null)
            {
                throw new ArgumentNullException("subscriptionActivityManager", "subscriptionActivityManager cannot be null");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger", "logger cannot be null");
            }

            this.syncLock = new object();

            NodeId = node.NodeId;
            BrowsePath = node.BrowsePath;
            BrowseName = node.BrowseName;
            TypeDefinition = node.TypeDefinition;
            Logger = logger;
            Id = modelId;

            this.subscriptionActivityManager = subscriptionActivityManager;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNode"/> class.
        /// </summary>
        /// <param name="nodeId">
        /// The node id associated with the base node.
        /// </param>
        /// <param name="activityManager">
        /// The activity Manager.
        /// </param>
        /// <param name="subscriptionActivityManager">
        /// The subscription Activity Manager.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <param name="modelContext">
        /// The model context.
        /// </param>
        /// <param name="modelId">
        /// The model id.
        /// </param>
        public BaseNode(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, SystemId modelId) 
            : base(activityManager, modelContext)
        {
            if (nodeId == null)
            {
                throw new ArgumentNullException("nodeId", "NodeId cannot be null");
            }

            if (subscriptionActivityManager == null)
            {
                throw new ArgumentNullException("subscriptionActivityManager", "subscriptionActivityManager cannot be null");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger", "logger cannot be null");
            }

            this.syncLock = new object();

            // Only NodeId is set here; the first read of BrowsePath, BrowseName or TypeDefinition
            // fetches all three from the backend.
            NodeId = nodeId;
            this.subscriptionActivityManager = subscriptionActivityManager;
            Logger = logger;
            Id = modelId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNode"/> class.
        /// </summary>
        /// <param name="path">
        /// The path associated with the base node.
        /// </param>
        /// <param name="activityManager">
        /// The activity Manager.
        /// </param>
        /// <param name="subscriptionActivityManager">
        /// The subscription Activity Manager.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        /// <param name="modelContext">
        /// The model context.
        /// </param>
        /// <param name="modelId">
        /// The model id.
        /// </param>
        public BaseNode(string path, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IModelContext modelContext, SystemId modelId) 
            : base(activityManager, modelContext)
        {
            // The path is checked before the prefix is stripped, so "/Root" alone passes this
            // check and becomes an empty nodePath.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException(string.Format("Path is null or Empty"));
            }

            if (subscriptionActivityManager == null)
            {
                throw new ArgumentNullException("subscriptionActivityManager", "subscriptionActivityManager cannot be null");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger", "logger cannot be null");
            }

            this.syncLock = new object();

            // Only a node built from a path keeps nodePath. The other constructors leave it null,
            // so BeginInitialize on such a node passes a null path.
            nodePath = StripRootPrefix(path);

            Logger = logger;
            Id = modelId;
            this.subscriptionActivityManager = subscriptionActivityManager;
        }

        /// <summary>
        /// Removes a leading "/Root" prefix from the path.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The processed path.
        /// </returns>
        protected string StripRootPrefix(string path)
        {
            string myPath;

            // Check for root item ("/Root"), beginning with a /
            if (path.StartsWith("/Root"))
            {
                myPath = path.Substring("/Root".Length);
            }
            else
            {
                myPath = path;
            }

            return myPath;
        }

        /// <summary>
        /// Performs a read to retrieve the NodeId and BrowsePath
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId.
        /// </param>
        /// <param name="browsePath">
        /// The browsePath.
        /// </param>
        /// <returns>
        /// True if the read was successful, false if not.
        /// </returns>
        private bool ReadNodeIdAndBrowsePath(NodeId nodeId, string browsePath)
        {
            // The no-op callback lets the synchronous wrapper block in EndResolveBrowsePath
            // instead of waiting for a callback.
            IAsyncResult ar = BeginReadNodeIdAndBrowsePath(nodeId, browsePath, completed => { }, null);
            return EndResolveBrowsePath(ar);
        }

        /// <summary>
        /// Begin the read of the NodeId and BrowsePath
        /// </summary>
        /// <param name="nodeId">
        /// The nodeId.
        /// </param>
        /// <param name="browsePath">
        /// The browsePath.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="IAsyncResult"/>.
        /// </returns>
        private IAsyncResult BeginReadNodeIdAndBrowsePath(NodeId nodeId, string browsePath, AsyncCallback callback, object state)
        {
            AsyncResult<bool> returnAR = new AsyncResult<bool>(callback, state);

            BeginReadNode(nodeId, browsePath, new AsyncCallback(this.ReadNodeIdAndBrowsePathProcessCompleted), returnAR);

            return returnAR;
        }

        /// <summary>
        /// Read the NodeId and Browse path
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        private void ReadNodeIdAndBrowsePathProcessCompleted(IAsyncResult ar)
        {
            Exception ex = null;
            bool success = true;

            // AsyncState is the AsyncResult<bool> created in BeginReadNodeIdAndBrowsePath; it must
            // stay that type or this cast throws.
            AsyncResult<bool> parentAR = (AsyncResult<bool>)ar.AsyncState;

            // EndReadNode receives the inner read's IAsyncResult, because GetNodeProcessCompleted
            // completes that result as the ar passed here.
            SingleResult<Node> browseResult = EndReadNode(ar);

            if (browseResult.Status.IsSuccessful)
            {
                // The four identity fields are written only on success, so a failed read leaves
                // any earlier values in place. They are assigned without taking syncLock.
                NodeId = browseResult.Data.NodeId;
                BrowsePath = browseResult.Data.BrowsePath;
                BrowseName = browseResult.Data.BrowseName;
                TypeDefinition = browseResult.Data.TypeDefinition;
            }
            else
            {
                success = false;
                ex = new StatusException(browseResult.Status, "Unable to retrieve the Node");
            }

            // Failure is reported through the exception, which EndInvoke rethrows;
            // EndResolveBrowsePath catches it, logs it and turns it into false.
            parentAR.SetAsCompleted(success, ex, false);
        }

        /// <summary>
        ///  End the the read of the NodeId and BrowsePath
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        /// <returns>
        /// True if successful, false, if not.
        /// </returns>
        public bool EndResolveBrowsePath(IAsyncResult ar)
        {
            // The IAsyncResult must come from BeginReadNodeIdAndBrowsePath or BeginInitialize; any
            // other type throws InvalidCastException before the try block.
            AsyncResult<bool> readNodeIdAndBrowsePathAsyncReturn = (AsyncResult<bool>)ar;
            bool readNodeIdAndBrowsePathReturn = false;

            // Every exception from the end call, including the StatusException raised on a failed
            // read, becomes false after logging, so callers only see a bool.
            try
            {
                readNodeIdAndBrowsePathReturn = readNodeIdAndBrowsePathAsyncReturn.EndInvoke();
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("An Exception occurred when attempting to set node {0}", e.Message), new List<string> { "General", "Client" }, new Dictionary<string, object> { { "Exception", e } }, TraceEventType.Error));
                readNodeIdAndBrowsePathReturn = false;
            }

            return readNodeIdAndBrowsePathReturn;
        }

        /// <summary>
        /// This method is a blocking call which will retrieve a single attribute
        /// from the backend server.
        ///
        /// <strong>Warning:</strong> This call will cause a network call each time it is performed.
        /// </summary>
        /// <param name="attributeName">
        /// Name of the attribute to gather data for.
        /// </param>
        /// <returns>
        ///  The <see cref="SingleResult{AttributeValue}"/>.
        /// </returns>
        public SingleResult<AttributeValue> GetAttribute(string attributeName)
        {
            return ReadAttribute(attributeName, this.NodeId, "/");
        }

        /// <summary>
        /// Asynchronously retrieves an attribute
        /// </summary>
        /// <param name="attributeName">
        /// The attribute Name.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// An <see cref="IAsyncResult"/> to indicate the operation status.
        /// </returns>
        public IAsyncResult BeginGetAttribute(string attributeName, AsyncCallback callback, object state)
        {
            return BeginReadAttribute(attributeName, this.NodeId, "/", callback, state);
        }

        /// <summary>
        /// Ends an Asynchronous call to retrieve an attribute
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        /// <returns>
        ///  The <see cref="SingleResult{AttributeValue}"/>.
        /// </returns>
        public SingleResult<AttributeValue> EndGetAttribute(IAsyncResult ar)
        {
            return ((AsyncResult<SingleResult<AttributeValue>>)ar).EndInvoke();
        }

        /// <summary>
        /// Method to retrieve all attributes for the Node
        /// </summary>
        /// <returns>
        /// The <see cref="ResultList{AttributeValue}"/>.
        /// </returns>
        public ResultList<AttributeValue> GetAllAttributes()
        {
            // ReadAll asks for every attribute of this node at "/", and EndReadAll blocks until
            // the response arrives.
            ReadAllSpecifier request = new ReadAllSpecifier(this.NodeId, "/", base.CreateCallContext(), this.Id);

            IAsyncResult ar = this.activityManager.BeginReadAll(request, completed => { }, null);
            ReadResult results = this.activityManager.EndReadAll(ar);

            return ToAttributeResults(results);
        }

        /// <summary>
        /// Method to Get an Attribute from another table in this model.
        /// </summary>
        /// <param name="attributeName">
        /// The attribute Name.
        /// </param>
        /// <param name="path">
        /// The path to the target table.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{AttributeValue}"/>.
        /// </returns>
        public SingleResult<AttributeValue> GetAttribute(string attributeName, string path)
        {
            return ReadAttribute(attributeName, this.NodeId, path);
        }

        /// <summary>
        /// Retrieves the listed attributes for the Node.
        /// </summary>
        /// <param name="attributeNameList">
        /// The attribute Name List.
        /// </param>
        /// <returns>
        ///  The <see cref="ResultList{AttributeValue}"/>.
        /// </returns>
        public ResultList<AttributeValue> GetAttributes(IEnumerable<string> attributeNameList)
        {
            // If attributeNameList is empty, the request goes out as given; the outcome depends on
            // the backend, and ToAttributeResults does not check the result count.
            ReadSpecifier readSpecifier = new ReadSpecifier(this.NodeId, "/", attributeNameList, base.CreateCallContext(), this.Id);

            IAsyncResult ar = this.activityManager.BeginRead(readSpecifier, completed => { }, null);
            ReadResult results = this.activityManager.EndRead(ar);

            return ToAttributeResults(results);
        }

        #region GetAttributes

        /// <summary>
        /// Get a single attribute
        /// </summary>
        /// <param name="attributeName">
        /// The attribute Name.
        /// </param>
        /// <param name="nodeId">
        /// The node Id.
        /// </param>
        /// <param name="browsePath">
        /// The browse Path.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{AttributeValue}"/>.
        /// </returns>
        protected SingleResult<AttributeValue> ReadAttribute(string attributeName, NodeId nodeId, string browsePath)
        {
            var returnAR = BeginReadAttribute(attributeName, nodeId, browsePath, completed => { }, null);

            return EndGetAttribute(returnAR);
        }

        /// <summary>
        /// Begins reading a single attribute.
        /// </summary>
        /// <param name="attributeName">
        /// The attribute name.
        /// </param>
        /// <param name="nodeId">
        /// The NodeId where to read the attribute from.
        /// </param>
        /// <param name="browsePath">
        /// The browse path where to read the attribute from.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="IAsyncResult"/>.
        /// </returns>
        protected IAsyncResult BeginReadAttribute(string attributeName, NodeId nodeId, string browsePath, AsyncCallback callback, object state)
        {
            AsyncResult<SingleResult<AttributeValue>> returnAR = new AsyncResult<SingleResult<AttributeValue>>(callback, state);
            List<string> attributeNames = new List<string> { attributeName };

            ReadSpecifier readSpecifier = new ReadSpecifier(nodeId, browsePath, attributeNames, base.CreateCallContext(), this.Id);

            this.activityManager.BeginRead(readSpecifier, new AsyncCallback(this.GetAttributeProcessCompleted), returnAR);

            return returnAR;
        }

        /// <summary>
        /// Gets an attribute for from the information model
        /// </summary>
        /// <param name="attributeName">
        /// The attribute to retrieve
        /// </param>
        /// <param name="maxAge">
        /// The maximum age of the data to accept from the cache before clearing it and requiring a new read.
        /// </param>
        /// <returns>
        /// A <see cref="SingleResult{AttributeValue}"/>
        /// </returns>
        public SingleResult<AttributeValue> GetAttributeWithMaxAge(string attributeName, int maxAge)
        {
            return ReadAttributeWithMaxAge(attributeName, this.NodeId, "/", maxAge);
        }

        /// <summary>
        /// Gets an attribute for from the information model
        /// </summary>
        /// <param name="attributeName">
        /// The attribute to retrieve
        /// </param>
        /// <param name="nodeId">
        /// The NodeId for the attribute.
        /// </param>
        /// <param name="browsePath">
        /// The browse path for the attribute
        /// </param>
        /// <param name="maxAge">
        /// The maximum age of the data to accept from the cache before clearing it and requiring a new read.
        /// </param>
        /// <returns>
        /// A <see cref="SingleResult{AttributeValue}"/>
        /// </returns>
        protected SingleResult<AttributeValue> ReadAttributeWithMaxAge(string attributeName, NodeId nodeId, string browsePath, int maxAge)
        {
            var returnAR = BeginReadAttributeWithMaxAge(attributeName, nodeId, browsePath, completed => { }, null, maxAge);

            return EndGetAttribute(returnAR);
        }

        /// <summary>
        /// Gets an attribute from the information model.
        /// </summary>
        /// <param name="attributeName">
        /// The attribute to retrieve.
        /// </param>
        /// <param name="nodeId">
        /// The NodeId for the attribute.
        /// </param>
        /// <param name="browsePath">
        /// The browse path for the attribute.
        /// </param>
        /// <param name="callback">
        /// The callback to signal that the read of the attribute has completed.
        /// </param>
        /// <param name="state">
        /// The state of the call.
        /// </param>
        /// <param name="maxAge">
        /// The maximum age of the data to accept from the cache before clearing it and requiring a new read.
        /// </param>
        /// <returns>
        /// The <see cref="IAsyncResult"/>.
        /// </returns>
        protected IAsyncResult BeginReadAttributeWithMaxAge(string attributeName, NodeId nodeId, string browsePath, AsyncCallback callback, object state, int maxAge)
        {            
            // The context is created per call so the max age applies only to this read and not to
            // other requests.
            CallContext context = base.CreateCallContext();

            // maxAge is cast unchecked to uint, so a negative value becomes a very large age; for
            // example, -1 becomes 4294967295.
            context.SetMaxAge((uint)maxAge);

            AsyncResult<SingleResult<AttributeValue>> returnAR = new AsyncResult<SingleResult<AttributeValue>>(callback, state);
            List<string> attributeNames = new List<string> { attributeName };

            ReadSpecifier readSpecifier = new ReadSpecifier(nodeId, browsePath, attributeNames, context, this.Id);

            // Completion goes to GetAttributeProcess, which does the same conversion as
            // GetAttributeProcessCompleted, so EndGetAttribute ends both kinds of read.
            this.activityManager.BeginRead(readSpecifier, new AsyncCallback(this.GetAttributeProcess), returnAR);

            return returnAR;
        }

        #endregion

        #region GetNode

        /// <summary>
        /// Get a node based on the node id and browse path.
        /// </summary>
        /// <param name="nodeId">
        /// The node Id.
        /// </param>
        /// <param name="browsePath">
        /// The browse path.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{Node}"/>.
        /// </returns>
        public SingleResult<Node> ReadNode(NodeId nodeId, string browsePath)
        {
            IAsyncResult ar = BeginReadNode(nodeId, browsePath, completed => { }, null);

            return this.EndReadNode(ar);
        }

        /// <summary>
        /// Begin an Asynchronous call to get information about a given node
        /// </summary>
        /// <param name="nodeId">
        /// The node Id.
        /// </param>
        /// <param name="browsePath">
        /// The browse Path.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// An <see cref="IAsyncResult"/> to indicate the status of the operation 
        /// </returns>
        public IAsyncResult BeginReadNode(NodeId nodeId, string browsePath, AsyncCallback callback, object state)
        {
            AsyncResult<SingleResult<Node>> returnAR = new AsyncResult<SingleResult<Node>>(callback, state);
            // Only "NodeId" is requested; the Node description comes from readResult.Node in
            // GetNodeProcessCompleted, not from attribute results.
            List<string> attributeNames = new List<string> { "NodeId" };

            ReadSpecifier readSpecifier = new ReadSpecifier(nodeId, browsePath, attributeNames, base.CreateCallContext(), this.Id);

            this.activityManager.BeginRead(readSpecifier, new AsyncCallback(this.GetNodeProcessCompleted), returnAR);

            return returnAR;
        }

        /// <summary>
        /// End an asyncronous call to get information about a node
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{Node}"/>.
        /// </returns>
        public SingleResult<Node> EndReadNode(IAsyncResult ar)
        {
            return ((AsyncResult<SingleResult<Node>>)ar).EndInvoke();
        }

        #endregion

        #region Processing of the Reads

        /// <summary>
        /// Method to process a read response and convert it into the consumable
        /// attribute value.
        /// </summary>
        /// <param name="results">
        /// The read Results.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{AttributeValue}"/>.
        /// </returns>
        protected SingleResult<AttributeValue> ToAttributeResult(ReadResult results)
        {
            SingleResult<AttributeValue> returnValue;

            AttributeValue value = null;

            // Exactly one attribute result must be present; any other count fails with
            // FailureToReadAllAttributes before ElementAt(0) is touched.
            Status readStatus = ToReadStatus(results, 1);

            if (readStatus.IsSuccessful)
            {
                // The value is built before the attribute status is checked, but it is returned
                // only when that status succeeds; otherwise only the status is kept.
                value = new AttributeValue(results.AttributeReadResults.ElementAt(0).AttributeName, results.AttributeReadResults.ElementAt(0).AttributeValue);

                if (results.AttributeReadResults.ElementAt(0).Status.IsSuccessful)
                {
                    returnValue = new SingleResult<AttributeValue>(value);
                }
                else
                {
                    // The outer read succeeded but this attribute failed, so the attribute status
                    // is returned with ClientStatus.Failure instead of AttributeReadFailed.
                    returnValue = new SingleResult<AttributeValue>(results.AttributeReadResults.ElementAt(0).Status, ClientStatus.Failure);
                }
            }
            else
            {
                returnValue = new SingleResult<AttributeValue>(readStatus, ClientStatus.AttributeReadFailed);
            }

            return returnValue;
        }

        /// <summary>
        /// Handle the processing of a getattributes call from the IM
        /// </summary>
        /// <param name="results">
        /// The ReadResults from the IM.
        /// </param>
        /// <returns>
        /// The <see cref="ResultList{AttributeValue}"/>.
        /// </returns>
        protected ResultList<AttributeValue> ToAttributeResults(ReadResult results)
        {
            // Create the return
            ResultList<AttributeValue> resultList = new ResultList<AttributeValue>();

            // Unlike ToAttributeResult, the result count is not checked, so fewer or more entries
            // than requested pass through unchanged.
            Status readStatus = ToStatus(results);

            if (readStatus.IsSuccessful)
            {
                // Go through each of the attribute read results and create an attribute value from the atrribute read result.
                foreach (AttributeReadResult readResult in results.AttributeReadResults)
                {
                    AttributeValue value = new AttributeValue(readResult.AttributeName, readResult.AttributeValue);

                    // Add it to the result list, carrying the attribute status if the read of the attribute failed
                    if (readResult.Status.IsSuccessful)
                    {
                        resultList.AddSingleResult(new SingleResult<AttributeValue>(value));
                    }
                    else
                    {
                        // Failed attributes still carry the name and value that were read,
                        // together with their own status, so one failure does not hide the others.
                        resultList.AddSingleResult(new SingleResult<AttributeValue>(value, readResult.Status, ClientStatus.Failure));
                    }
                }
            }
            else
            {
                // Set the status to be a failure at the result list level.
                resultList.SetStatusFailure(readStatus, ClientStatus.AttributeReadFailed);            
            }

            return resultList;
        }

        #endregion

        #region Browse

        /// <summary>
        /// This method will browse for child nodes that match the Filter 
        /// criteria.  If no filter is provided a browse 
        /// will be performed on the Node.
        /// 
        /// THIS WILL CAUSE A NETWORK CALL FOR EACH INVOCATION
        /// </summary>
        /// <typeparam name="TReturn">
        /// The type to use for the results.
        /// </typeparam>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="expectedType">
        /// The expected Type.
        /// </param>
        /// <returns>
        /// The <see cref="ResultList{TReturn}"/>.
        /// </returns>
        protected internal ResultList<TReturn> BrowseNodes<TReturn>(IFilter filter, Func<Node, IModelContext, SystemId, TReturn> expectedType) where TReturn : class
        {
            return BrowseNodesAt<TReturn>(filter, expectedType, "/");
        }
        
        /// <summary>
        /// This method will browse for child nodes the Path that match the Filter criteria.  If no filter is
        /// provided a browse will be performed on the path.
        ///
        /// THIS WILL CAUSE A NETWORK CALL FOR EACH INVOCATION
        /// </summary>
        /// <typeparam name="TReturn">
        /// The type to use for the results.
        /// </typeparam>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="expectedType">
        /// The expected Type.
        /// </param>
        /// <param name="browsePath">
        /// The browse Path.
        /// </param>
        /// <returns>
        /// The <see cref="ResultList{TReturn}"/>.
        /// </returns>
        public ResultList<TReturn> BrowseNodesAt<TReturn>(IFilter filter, Func<Node, IModelContext, SystemId, TReturn> expectedType, string browsePath) where TReturn : class 
        {
            ResultList<TReturn> retVal = new ResultList<TReturn>();

            // The browse starts from this.NodeId, with browsePath relative to it; a null filter is
            // passed through unchanged.
            BrowseSpecifier request = new BrowseSpecifier(this.NodeId, browsePath, base.CreateCallContext(), filter, this.Id);

            IAsyncResult ar = this.activityManager.BeginBrowse(request, completed => { }, null);

            BrowseResult results = this.activityManager.EndBrowse(ar);

            Status browseStatus = ToBrowseStatus(results);

            if (browseStatus.IsSuccessful)
            {
                foreach (IReference reference in results.References)
                {
                    try
                    {
                        // Each reference is converted on its own; a converter exception marks only
                        // that entry as failed and the browse goes on.
                        TReturn structure = expectedType.Invoke(reference.Target, this.ModelContext, this.Id);

                        retVal.AddSingleResult(new SingleResult<TReturn>(structure));
                    }
                    catch (StatusException e)
                    {
                        Logger.Log(new LogEntry(string.Format("A StatusException occurred when attempting to creating a {0} from the results of a browse call on node {1} with BrowsePath {2} and filter {3}", typeof(TReturn), this.NodeId, browsePath, filter), new List<string> { "General", "Client" }, new Dictionary<string, object> { { "StatusException", e } }, TraceEventType.Error));
                        // A StatusException keeps the backend status. Any other exception loses
                        // its status and yields a null status with
                        // FailureToConvertReferenceToObject.
                        retVal.AddSingleResult(new SingleResult<TReturn>(e.Status, ClientStatus.FailureToConvertReferenceToObject));
                    }
                    catch (Exception e)
                    {
                        Logger.Log(new LogEntry(string.Format("A StatusException occurred when attempting to creating a {0} from the results of a browse call on node {1} with BrowsePath {2} and filter {3}", typeof(TReturn), this.NodeId, browsePath, filter), new List<string> { "General", "Client" }, new Dictionary<string, object> { { "Exception", e } }, TraceEventType.Error));
                        retVal.AddSingleResult(new SingleResult<TReturn>(null, ClientStatus.FailureToConvertReferenceToObject));
                    }
                }
            }
            else
            {
                retVal.SetStatusFailure(browseStatus, ClientStatus.BrowseChildrenFailed);
            }

            return retVal;
        }

        /// <summary>
        /// This method reads the node pointed to by the NodeId and browse path and converts it
        /// into an instance of the interface type.
        /// 
        /// THIS WILL CAUSE A NETWORK CALL FOR EACH INVOCATION
        /// </summary>
        /// <typeparam name="InterfaceType">
        /// The interface to use for the newly constructed class.
        /// </typeparam>
        /// <typeparam name="TypeExpectedFromIm">
        /// The  type of the expected IM Node.
        /// </typeparam>
        /// <param name="expectedType">
        /// The expected Type.
        /// </param>
        /// <param name="targetId">
        /// The target NodeId.
        /// </param>
        /// <param name="targetBrowsePath">
        /// The target Browse Path.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{InterfaceType}"/>.
        /// </returns>
        public SingleResult<InterfaceType> ReadNodeAs<InterfaceType, TypeExpectedFromIm>(Func<Node, IModelContext, SystemId, InterfaceType> expectedType, NodeId targetId, string targetBrowsePath) where InterfaceType : class where TypeExpectedFromIm : BaseObjectType
        {
            IAsyncResult ar = BeginReadNodeAs<InterfaceType, TypeExpectedFromIm>(expectedType, targetId, targetBrowsePath, completed => { }, null);

            return EndBrowse<InterfaceType>(ar);
        }

        /// <summary>
        /// This method will asynchronously read the node pointed to by the NodeId and browse path and
        /// convert it into an instance of the interface type.
        /// 
        /// THIS WILL CAUSE A NETWORK CALL FOR EACH INVOCATION
        /// </summary>
        /// <typeparam name="InterfaceType">
        /// The interface Type.
        /// </typeparam>
        /// <typeparam name="TypeExpectedFromIm">
        /// The  type of the expected IM Node.
        /// </typeparam>
        /// <param name="expectedType">
        /// The expected Type.
        /// </param>
        /// <param name="targetId">
        /// The target Id.
        /// </param>
        /// <param name="targetBrowsePath">
        /// The target browse Path.
        /// </param>
        /// <param name="callback">
        /// The callback used to indicate that the call has been completed.
        /// </param>
        /// <param name="state">
        /// The state of the call for async tracking.
        /// </param>
        /// <returns>
        /// The <see cref="IAsyncResult"/>.
        /// </returns>
        public IAsyncResult BeginReadNodeAs<InterfaceType, TypeExpectedFromIm>(Func<Node, IModelContext, SystemId, InterfaceType> expectedType, NodeId targetId, string targetBrowsePath, AsyncCallback callback, object state) where InterfaceType : class where TypeExpectedFromIm : BaseObjectType
        {
            AsyncResult<SingleResult<InterfaceType>> returnAR = new AsyncResult<SingleResult<InterfaceType>>(callback, state);

            // The lambda captures expectedType, so the continuation has it; returnAR travels as
            // the state, and BrowseProcessCompleted casts it back to
            // AsyncResult<SingleResult<InterfaceType>>.
            this.BeginReadNode(targetId, targetBrowsePath, completed => this.BrowseProcessCompleted<InterfaceType>(completed, expectedType), returnAR);

            return returnAR;
        }

        /// <summary>
        /// This method will retrieve the Result from the Asynchronous request constructed with the BeginReadNodeAs
        /// method.
        /// </summary>
        /// <typeparam name="InterfaceType">
        /// The interface Type.
        /// </typeparam>
        /// <param name="ar">
        /// The ar.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{InterfaceType}"/>.
        /// </returns>
        public SingleResult<InterfaceType> EndBrowse<InterfaceType>(IAsyncResult ar) where InterfaceType : class
        {
            return ((AsyncResult<SingleResult<InterfaceType>>)ar).EndInvoke();
        }


        /// <summary>
        /// Processes the status of a browse, checking the Outer status prior to returning a failure.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <returns>
        /// The <see cref="Status"/>.
        /// </returns>
        protected Status ToBrowseStatus(BrowseResult results)
        {
            Status retVal;

            // Only the outer browse status is checked; per-reference problems appear later, during
            // conversion.
            if (results.Status.IsSuccessful)
            {
                // A successful outer status becomes a fresh success status, and the backend status
                // object is dropped.
                retVal = new Status(null, StatusType.ClientStatus, true);
            }
            else
            {
                retVal = new Status(ClientStatus.BrowseChildrenFailed, StatusType.ClientStatus, results.Status, false);
            }

            return retVal;
        }

        #endregion

        #region Author Utility Methods

        /// <summary>
        /// Check the status of a read operation, verifying that the read operation
        /// and the attribute operation(s) are successful before using the returned data
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <param name="attributeCount">
        /// The attribute Count.
        /// </param>
        /// <returns>
        /// The <see cref="Status"/>.
        /// </returns>
        protected Status ToReadStatus(ReadResult results, int attributeCount)
        {
            Status retVal;

            if (results.Status.IsSuccessful)
            {
                // For example, asking for one attribute and getting back zero or two results fails
                // here even though the read itself succeeded.
                if (results.AttributeReadResults.Count() != attributeCount)
                {
                    retVal = new Status(ClientStatus.AttributeReadFailed, StatusType.ClientStatus, results.Status, false);
                }
                else
                {
                    retVal = new Status(null, StatusType.ClientStatus, true);
                }
            }
            else
            {
                // On failure the backend status is wrapped as the inner status under
                // ClientStatus.Failure.
                retVal = new Status(ClientStatus.Failure, StatusType.ClientStatus, results.Status, false);
            }

            return retVal;
        }

        /// <summary>
        /// Check the status of a read operation, verifying that the read operation was
        /// successful before using the returned data.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <returns>
        /// The <see cref="Status"/>.
        /// </returns>
        protected Status ToStatus(ReadResult results)
        {
            Status retval;

            if (results.Status.IsSuccessful)
            {
                retval = new Status(null, StatusType.ClientStatus, true);
            }
            else
            {
                retval = new Status(ClientStatus.Failure, StatusType.ClientStatus, results.Status, false);
            }

            return retval;
        }

        #endregion

        #region SetAttribute

        /// <summary>
        /// This method is a blocking call which will request to set an attribute with a given AttributeValue in 
        /// the backend server. The result of the request is accessible in the returned SingleResult.
        ///
        /// <strong>Warning:</strong> This call will cause a network call each time it is performed.
        /// </summary>
        /// <param name="attributeValue">
        /// The attribute Value.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{String}"/>.
        /// </returns>
        public SingleResult<string> SetAttribute(AttributeValue attributeValue)
        {
            SingleResult<string> returnValue;

            if (attributeValue == null)
            {
                throw new System.ArgumentNullException("attributeValue", "Must provide a valid attributeValue");
            }

            // Writes always target this node at path "/"; attributeValue.Name picks the attribute.
            WriteSpecifier writer = new WriteSpecifier(this.NodeId, "/", attributeValue.Name, attributeValue.Value, base.CreateCallContext(), this.Id);

            IAsyncResult ar = this.activityManager.BeginWrite(writer, completed => { }, null);

            WriteResult result = this.activityManager.EndWrite(ar);

            if (result.Status.IsSuccessful)
            {
                // The outer status covers the request and the inner status covers the single
                // attribute; both must succeed before the attribute name is returned.
                if (result.AttributeWriteResult.Status.IsSuccessful)
                {
                    returnValue = new SingleResult<string>(result.AttributeWriteResult.AttributeName);
                }
                else
                {
                    returnValue = new SingleResult<string>(result.AttributeWriteResult.Status, ClientStatus.ErrorTryingToSet);
                }
            }
            else
            {
                returnValue = new SingleResult<string>(result.Status, ClientStatus.ErrorTryingToSet);
            }

            return returnValue;
        }

        #endregion

        #region Subscribe

        /// <summary>
        /// The Subscribe method attempts to request a subscription to the value of 
        /// an attribute. It returns the subscriptionId or an error.
        /// If successful, the callback passed in will be called with a published set of data.
        /// </summary>
        /// <param name="attributeName">
        /// The name of the attribute to create a subscription for.
        /// </param>
        /// <param name="callback">
        /// The delegate to call when published data is returned from the backend.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// The <see cref="SingleResult{SubscriptionId}"/> containing either the error obtained when attempting to subscribe or 
        /// the subscriptionId for the subscription.
        /// </returns>
        public virtual SingleResult<SubscriptionId> Subscribe(string attributeName, IPublishing<PublishResult, SubscriptionGoneResult> callback, object state)
        {
            SingleResult<SubscriptionId> ret;

            // Validate attribute name
            if (string.IsNullOrEmpty(attributeName))
            {
                // An empty name also throws ArgumentNullException here, not ArgumentException.
                throw new ArgumentNullException("attributeName", "attributeName cannot be empty");
            }

            // Validate callback
            if (callback == null)
            {
                throw new ArgumentNullException("callback", "callback cannot be null");
            }

            // Open Subscription
            SubscribeSpecifier ss = new SubscribeSpecifier(this.NodeId, "/", attributeName, 0, base.CreateCallContext(), this.Id, callback, state);

            // This is a blocking subscribe: the no-op callback is ignored and EndSubscribe waits
            // for the result.
            IAsyncResult ar = this.subscriptionActivityManager.BeginSubscribe(ss, completed => { }, null);

            SubscribeResult result = this.subscriptionActivityManager.EndSubscribe(ar);

            if (result.Status.IsSuccessful)
            {
                ret = new SingleResult<SubscriptionId>(result.SubscriptionId);
            }
            else
            {
                ret = new SingleResult<SubscriptionId>(result.Status, ClientStatus.SubscribeFailed);
            }

            return ret;
        }

        /// <summary>
        /// The Unsubscribe method attempts to remove a subscription from the backend.
        /// </summary>
        /// <param name="subscriptionId">
        /// The subscription id.
        /// </param>
        /// <returns>
        /// A <see cref="SingleResult{String}"/> indicating if the unsubscribe was successful or not.
        /// </returns>
        public SingleResult<string> Unsubscribe(SubscriptionId subscriptionId)
        {
            SingleResult<string> ret;

            // Validate subscription id
            if (subscriptionId == null)
            {
                throw new System.ArgumentNullException("subscriptionId", "subscriptionId cannot be null");
            }

            // Unsubscribe
            UnsubscribeSpecifier us = new UnsubscribeSpecifier(subscriptionId, base.CreateCallContext(), this.Id);

            IAsyncResult ar = this.subscriptionActivityManager.BeginUnsubscribe(us, completed => { }, null);

            UnsubscribeResult res = this.subscriptionActivityManager.EndUnsubscribe(ar);

            if (res.Status.IsSuccessful)
            {
                // On success the data is a fixed message, not the subscription id.
                ret = new SingleResult<string>("Unsubscribe completed successfully");
            }
            else
            {
                ret = new SingleResult<string>(res.Status, ClientStatus.ErrorGettingSubscription);
            }

            return ret;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Allows the base node to initialize itself by reading any necessary data from the backend.
        /// </summary>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <param name="state">
        /// The state.
        /// </param>
        /// <returns>
        /// A <see cref="IAsyncResult"/> containing the operation details.
        /// </returns>
        public IAsyncResult BeginInitialize(AsyncCallback callback, object state)
        {
            // Initialization resolves nodePath relative to the backend root NodeId rather than
            // this.NodeId, which the path constructor leaves unset. On success, the completion
            // stores NodeId, BrowsePath, BrowseName and TypeDefinition on this instance.
            return BeginReadNodeIdAndBrowsePath(this.activityManager.RootNodeId, this.nodePath, callback, state);
        }

        /// <summary>
        /// End the async operation for initialize.
        /// </summary>
        /// <param name="ar">
        /// The ar.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/> indicating success or failure.
        /// </returns>
        public bool EndInitialize(IAsyncResult ar)
        {
            // OnInitialized runs only after a successful resolve, so overrides can rely on NodeId
            // and BrowsePath being set.
            bool success = EndResolveBrowsePath(ar);

            if (success)
            {
                // OnInitialized runs on the thread that calls EndInitialize, not on the thread
                // where the read completes.
                OnInitialized();
            }

            return success;
        }

        /// <summary>
        /// Allows the base node the chance to initialize subscriptions on its own nodes
        /// upon successful initialization.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// Gets the bookmark from the base node.
        /// </summary>
        /// <returns>
        /// The <see cref="SingleResult{String}"/>.
        /// </returns>
        protected SingleResult<string> GetBaseBookmark()
        {
            SingleResult<string> returnValue;

            // Reading the bookmark is a blocking network call each time.
            SingleResult<AttributeValue> bookmark = this.GetAttribute("Bookmark");

            if (bookmark.Status.IsSuccessful && bookmark.Data != null)
            {
                string bookmarkValue = bookmark.Data.Value as string;

                // A bookmark that is present but not a string fails with a null status rather than
                // the read status.
                if (bookmarkValue == null)
                {
                    returnValue = new SingleResult<string>(null, ClientStatus.Failure);
                }
                else
                {
                    returnValue = new SingleResult<string>(bookmarkValue);
                }
            }
            else
            {
                returnValue = new SingleResult<string>(bookmark.Status, ClientStatus.Failure);
            }

            return returnValue;
        }

        #endregion

        #region Processing of Reads for Async

        /// <summary>
        /// Method to handle the processing of the asynchronous read for retrieving a single
        /// attribute value
        /// </summary>
        /// <param name="ar">
        /// The asynchronous read result.
        /// </param>
        private void GetAttributeProcessCompleted(IAsyncResult ar)
        {
            // This ends the inner read before AsyncState is cast; the state must be the
            // AsyncResult created in BeginReadAttribute.
            ReadResult readResult = this.activityManager.EndRead(ar);

            AsyncResult<SingleResult<AttributeValue>> parentAR = (AsyncResult<SingleResult<AttributeValue>>)ar.AsyncState;

            SingleResult<AttributeValue> retVal = this.ToAttributeResult(readResult);

            // Set the result as complete in the parent AR
            parentAR.SetAsCompleted(retVal, null, false);
        }

        /// <summary>
        /// Method to handle the processing of the asynchronous read for retrieving a single
        /// attribute value with a maximum cache age
        /// </summary>
        /// <param name="ar">
        /// The asynchronous read result.
        /// </param>
        private void GetAttributeProcess(IAsyncResult ar)
        {
            ReadResult readResult = this.activityManager.EndRead(ar);
            AsyncResult<SingleResult<AttributeValue>> parentAR = (AsyncResult<SingleResult<AttributeValue>>)ar.AsyncState;

            SingleResult<AttributeValue> retVal = this.ToAttributeResult(readResult);

            // Set the result as complete in the parent AR
            parentAR.SetAsCompleted(retVal, null, false);
        }

        /// <summary>
        /// Method to handle the processing of the asynchronous read for retrieving a particular node
        /// definition from the IM
        /// </summary>
        /// <param name="ar">
        /// The asynchronous read result.
        /// </param>
        private void GetNodeProcessCompleted(IAsyncResult ar)
        {
            ReadResult readResult = this.activityManager.EndRead(ar);
            AsyncResult<SingleResult<Node>> parentAR = (AsyncResult<SingleResult<Node>>)ar.AsyncState;

            SingleResult<Node> returnValue;

            if (readResult.Status.IsSuccessful)
            {
                // The Node is taken only on success; on failure the read status is carried with
                // ClientStatus.Failure.
                returnValue = new SingleResult<Node>(readResult.Node);
            }
            else
            {
                returnValue = new SingleResult<Node>(readResult.Status, ClientStatus.Failure);
            }

            // Set the result as complete in the parent AR
            parentAR.SetAsCompleted(returnValue, null, false);
        }

        /// <summary>
        /// Completion callback for BeginReadNodeAs; the converter arrives through the closure
        /// because AsyncState already holds the outer result. The failure result is built before
        /// the status check but is only used when the read failed. If expectedType throws here, the
        /// outer result is completed with FailureToConvertReferenceToObject.
        /// </summary>
        private void BrowseProcessCompleted<T>(IAsyncResult ar, Func<Node, IModelContext, SystemId, T> expectedType) where T : class
        {
            SingleResult<Node> readResult = EndReadNode(ar);
            AsyncResult<SingleResult<T>> parentAR = (AsyncResult<SingleResult<T>>)ar.AsyncState;

            // Create the return value from the outer AR, and check for error status
            SingleResult<T> exRetVal = new SingleResult<T>(readResult.Status, ClientStatus.Failure);

            if (readResult.Status.IsSuccessful)
            {
                SingleResult<T> convertedResult;

                try
                {
                    var retVal = expectedType.Invoke(readResult.Data, this.ModelContext, this.Id);

                    // The converter's output is wrapped as success even when it returns null.
                    convertedResult = new SingleResult<T>(retVal);
                }
                catch (StatusException e)
                {
                    convertedResult = new SingleResult<T>(e.Status, ClientStatus.FailureToConvertReferenceToObject);
                }
                catch (Exception)
                {
                    convertedResult = new SingleResult<T>(null, ClientStatus.FailureToConvertReferenceToObject);
                }

                parentAR.SetAsCompleted(convertedResult, null, false);
            }
            else
            {
                parentAR.SetAsCompleted(exRetVal, null, false);
            }
        }

        #endregion
    }
}

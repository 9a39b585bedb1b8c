/*
 * Exposes an OPC UA address space built from three node sets embedded in the assembly, and routes
 * client reads, writes and method calls to a Modbus communication server. The constructor
 * registers the namespace URIs. CreateAddressSpace reads the node sets, which LoadPredefinedNodes
 * imports, and only after that loads the configuration and creates _CommunicationServer, so the
 * method handlers need address space creation to have finished. Write and Call first resolve each
 * item to a node this manager owns and skip all others. Methods are dispatched on the string form
 * of the method node identifier, and channel methods are also keyed by a channel Guid taken from
 * the source node id. Each handler publishes its ServiceError code both as an output argument and
 * on a matching output-argument variable node.
 */
using System.Reflection;
using Velledex.Modbus.CertificateValidator;
using Velledex.Modbus.Common.Logger;
using Velledex.Modbus.Common.Utils;
using Velledex.Modbus.CommManager;
using Velledex.Modbus.Configuration;
using Opc.Ua;
using Opc.Ua.Export;
using Opc.Ua.Server;
using System.Xml;

namespace MideTix
{
    public partial class FdiDataAccessNodeManager : OPC.UA.UServer.DataAccessNodeManager
    {
        #region Private Fields

        /// <summary>
        /// Server node set read from an embedded resource. CreateAddressSpace rewrites its
        /// namespace URIs before LoadPredefinedNodes imports it, after the DI and FDI sets.
        /// </summary>
        private UANodeSet _Nodeset;
        /// <summary>
        /// DI node set; LoadPredefinedNodes imports it first.
        /// </summary>
        private UANodeSet _DINodeset;
        private UANodeSet _FDINodeset;
        /// <summary>
        /// Created in CreateAddressSpace once the configuration is loaded. It is null before that
        /// and after ShutDown, so a method handler reached at those times throws, and its catch
        /// blocks handle the exception.
        /// </summary>
        private ICommunicationServerHandler _CommunicationServer;
        /// <summary>
        /// Channel configuration handed to the communication server. ShutDown clears its RTU and
        /// TCP channel lists and sets the field to null.
        /// </summary>
        private ModbusConfiguration _ChannelConfigurations;
        private ParemeterSetConfigurations _ServerConfigurations;
        private readonly ApplicationConfiguration _AppConfiguration;
        /// <summary>
        /// Server namespace URI with the machine name in place of localhost. For example, a system
        /// name of PLANT1 gives urn:PLANT1:ModbusCommServer.
        /// </summary>
        private readonly string _MBServerNamespace;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the node manager.
        /// </summary>
        public FdiDataAccessNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        : base(server)
        {
            // The first namespace order is this server's URI, then the FDI7 URI, then the DI URI.
            // CreateAddressSpace later replaces NamespaceUris with the list from the server node
            // set.
            List<string> namespaceUris = new List<string>();
            string systemName = GetSystemName();
            _MBServerNamespace = "urn:localhost:ModbusCommServer".Replace("localhost", systemName);
            namespaceUris.Add(_MBServerNamespace);
            namespaceUris.Add(NodeIds.FDI7_NAMESPACE);
            namespaceUris.Add(NodeIds.DI_NAMESPACE);
            NamespaceUris = namespaceUris;

            // Both configuration objects start as empty instances, so they are not null before
            // CreateAddressSpace calls LoadConfiguration and passes _ChannelConfigurations to the
            // communication server.
            _ChannelConfigurations = new ModbusConfiguration();
            _ServerConfigurations = new ParemeterSetConfigurations();

            _AppConfiguration = configuration;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Stops the communication server, saves the configuration and clears the channels.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::ShutDown:(+)");

                // The server is reset before it is disposed, and the field is then cleared, so a
                // second ShutDown finds null and skips both steps.
                _CommunicationServer?.Reset();
                ((IDisposable)_CommunicationServer)?.Dispose();
                _CommunicationServer = null;

                // Saving runs while _ChannelConfigurations still holds its channel lists; the
                // lists are cleared only afterwards.
                SaveConfiguration();

                _ChannelConfigurations?.ModbusRTUChannel?.Clear();
                _ChannelConfigurations?.ModbusTCPChannel?.Clear();
                _ChannelConfigurations = null;
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, and every step after the failing one is
                // skipped.
                Logger.Exception("FdiDataAccessNodeManager::ShutDown:Error occured during ShutDown ", ex);
            }
            finally
            {
                Logger.LogInfo("FdiDataAccessNodeManager::ShutDown:(-)");
                // The logger is shut down last, inside finally, so the exit message is still
                // written even when an earlier step failed.
                Logger.ShutDownLogger();
            }
        }

        #endregion

        #region 

        /// <summary>
        /// Handles the closing of a session.
        /// </summary>
        public void CloseSession()
        {
            // Only logs entry and exit; no session or server state changes here.
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::CloseSession:(+)");
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::CloseSession:Unable to Reset the server ", ex);
            }
            finally
            {
                Logger.LogInfo("FdiDataAccessNodeManager::CloseSession:(-)");
            }
        }

        /// <summary>
        /// Does any initialization required before the address space can be used.
        /// </summary>
        /// <remarks>
        /// The externalReferences is an out parameter that allows the node manager to link to nodes
        /// in other node managers. For example, the 'Objects' node is managed by the CoreNodeManager and
        /// should have a reference to the root folder node(s) exposed by this node manager.  
        /// </remarks>
        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::CreateAddressSpace:(+)");

                // Resources are found by substring match on their manifest names, so the prefix
                // the resources are embedded under does not matter. If no name matches,
                // FirstOrDefault yields null, GetManifestResourceStream throws, and the catch
                // below logs the error, leaving the address space unbuilt.
                var asm = Assembly.GetExecutingAssembly();
                var resourcenames = asm.GetManifestResourceNames();

                var resourceName = resourcenames.Where(p => p.Contains("Opc.Ua.Di.NodeSet2.xml")).FirstOrDefault();
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    _DINodeset = UANodeSet.Read(stream);
                    stream.Close();
                }

                resourceName = resourcenames.Where(p => p.Contains("Opc.Ua.Fdi7.NodeSet2.xml")).FirstOrDefault();
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    _FDINodeset = UANodeSet.Read(stream);
                    stream.Close();
                }

                resourceName = resourcenames.Where(p => p.Contains("Opc.Ua.Fdi.NodeSet.xml")).FirstOrDefault();
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    _Nodeset = UANodeSet.Read(stream);
                    stream.Close();
                }

                // In the server node set URIs, localhost is replaced by the system name, the same
                // rewrite the constructor applies. The one array is assigned to both the manager
                // and the node set, so the two agree on namespace order.
                var systemName = GetSystemName();
                var namespaceUris = _Nodeset.NamespaceUris.Select(s => s.Replace("localhost", systemName)).ToArray();
                NamespaceUris = namespaceUris;
                _Nodeset.NamespaceUris = namespaceUris;
                // The three node set fields must be read before this call, because
                // LoadPredefinedNodes uses all three and throws on a null one.
                base.CreateAddressSpace(externalReferences);
                // The predefined nodes are also imported into the core node manager, so they are
                // present there as well as in this manager.
                Server.CoreNodeManager.ImportNodes(SystemContext, PredefinedNodes.Values);

                Logger.LogInfo("Address space created...");

                // Load server configurations
                LoadConfiguration();

                // The communication server is built only after LoadConfiguration, so it receives
                // the loaded channel configuration. An exception earlier in this method leaves it
                // null.
                _CommunicationServer = new ModbusCommunicationServerHandler(_ChannelConfigurations);

                // Create channel nodes from configuration file
                CreateorRemoveActiveChannelNodes();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller carries on with whatever part
                // of the address space was built.
                Logger.Exception("Error creating address space...", ex);
            }
            finally
            {
                Logger.LogInfo("FdiDataAccessNodeManager::CreateAddressSpace:(-)");
            }
        }

        /// <summary>
        /// Loads the nodes of the DI, FDI and server node sets.
        /// </summary>
        protected override NodeStateCollection LoadPredefinedNodes(ISystemContext context)
        {
            // The collection is created outside the try, so the final return still yields it,
            // empty or partly filled, when a node set is null or an import throws.
            NodeStateCollection predefinedNodes = new();
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::LoadPredefinedNodes:(+)");
                // The base result is discarded; the returned collection holds only nodes from the
                // three node sets.
                base.LoadPredefinedNodes(context);

                // Import order is DI, then FDI, then the server set.
                _DINodeset.Import(context, predefinedNodes);
                _FDINodeset.Import(context, predefinedNodes);
                _Nodeset.Import(context, predefinedNodes);

                return predefinedNodes;
            }
            catch (Exception ex)
            {
                Logger.Exception("Error loading predefined nodes...", ex);
            }
            finally
            {
                Logger.LogInfo("FdiDataAccessNodeManager::LoadPredefinedNodes:(-)");
            }
            return predefinedNodes;
        }

        #endregion        

        #region Write/Read Methods

        /// <summary>
        /// Updates the value attribute for the node.
        /// </summary>
        /// <remarks>
        /// This method is called when a client calls the Write service.
        /// The Write service can be used to update many different attribute values.
        /// Nodes that have dynamic values usually only allow the Value attribute to be updated.
        /// </remarks>
        public override void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            try
            {
                Logger.LogInfo("FdiDataAccessNodeManager::Write:Enter:(+)");

                // The base write runs first. The loop below then handles each node of this
                // manager again and overwrites its result; other managers' items keep theirs.
                base.Write(context, nodesToWrite, errors);

                // Items are handled in request order, and errors[ii] always matches
                // nodesToWrite[ii].
                for (int ii = 0; ii < nodesToWrite.Count; ii++)
                {
                    var nodeToWrite = nodesToWrite[ii];

                    Logger.LogInfo($"Write request for {nodeToWrite.NodeId}");

                    // GetManagerHandle returns null for nodes this manager does not own, which
                    // leaves the base write's result for that item in place.
                    NodeState node = GetManagerHandle(nodeToWrite.NodeId) as NodeState;

                    // The item is left unprocessed so the owning node manager can handle it.
                    if (node == null)
                    {
                        Logger.LogInfo($"Node {nodeToWrite.NodeId} State is null!");
                        continue;
                    }

                    // mark the item as processed.
                    nodeToWrite.Processed = true;
                    // Good is the default result; each later branch overwrites it.
                    errors[ii] = new ServiceResult(StatusCodes.Good);

                    // attributes other than the value are written directly.
                    if (nodeToWrite.AttributeId != Attributes.Value)
                    {
                        // Attributes other than Value go through the node's own WriteAttribute
                        // with the parsed range, and the communication layer is not involved.
                        errors[ii] = node.WriteAttribute(SystemContext, nodeToWrite.AttributeId, nodeToWrite.ParsedIndexRange, nodeToWrite.Value);
                        continue;
                    }

                    // index ranges are not supported for value writes.
                    if (!string.IsNullOrEmpty(nodeToWrite.IndexRange))
                    {
                        // Any non-empty range, such as "0:3", is rejected for value writes.
                        errors[ii] = StatusCodes.BadIndexRangeInvalid;
                        Logger.LogInfo($"Node {nodeToWrite.NodeId} IndexRange is null or empty!");
                        continue;
                    }

                    // A node that still needs validation is reported as unknown here. Call instead
                    // validates such nodes in a second pass.
                    if (node.ValidationRequired)
                    {
                        errors[ii] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }

                    // The as-cast yields null for nodes that are not variables.
                    // WriteParameterSetData receives the identifier's string form (for example
                    // "1001" for a numeric id), the variable and the value, and its ServiceResult
                    // becomes the item's status.
                    BaseVariableState variable = node as BaseVariableState;
                    errors[ii] = WriteParameterSetData(node.NodeId.Identifier.ToString(), variable, nodeToWrite.Value);
                    continue;
                }

                Logger.LogInfo("FdiDataAccessNodeManager::Write:Exit:(-)");
            }
            catch (Exception ex)
            {
                // An exception stops the loop, and items after it keep whatever the base write
                // assigned.
                Logger.Exception("FdiDataAccessNodeManager::Write:Error occured during Write ", ex);
            }
        }

        /// <summary>
        /// Reads the node values and applies the latest configuration.
        /// </summary>
        public override void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<Opc.Ua.ServiceResult> errors)
        {
            try
            {
                // OnConfigurationRead runs after the base read and gets the same lists, so it sees
                // the values the base produced. An exception from either is logged, and the caller
                // receives the lists as far as they were filled.
                base.Read(context, maxAge, nodesToRead, values, errors);

                // Get latest configration changes
                OnConfigurationRead(nodesToRead, values, errors);
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Read:Exception occurred during Read", ex);
            }
        }

        #endregion
        #region Method Write/Read Methods

        /// <summary>
        /// Calls the specified methods.
        /// </summary>
        public override void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<Opc.Ua.ServiceResult> errors)
        {
            try
            {
                // Every lookup and call in this batch uses one system context copied from the
                // operation context.
                var systemContext = SystemContext.Copy(context);
                // One dictionary is shared by all GetManagerHandle lookups in this request.
                IDictionary<NodeId, NodeState> operations = new NodeIdDictionary<NodeState>();
                List<CallOperationState> callbacks = [];
                for (int ii = 0; ii < methodsToCall.Count; ii++)
                {
                    var methodToCall = methodsToCall[ii];

                    // find the parent.
                    NodeState parent = GetManagerHandle(systemContext, methodToCall.ObjectId, operations) as NodeState;

                    // Objects this manager does not own stay unprocessed for other node managers.
                    if (parent == null)
                    {
                        continue;
                    }

                    methodToCall.Processed = true;

                    MethodState method = GetManagerHandle(systemContext, methodToCall.MethodId, operations) as MethodState;

                    if (method == null)
                    {
                        // The parent belongs to this manager but the method id does not resolve,
                        // so the item is marked processed and gets BadMethodInvalid.
                        errors[ii] = StatusCodes.BadMethodInvalid;
                        continue;
                    }

                    // A new result is stored in the caller's list before branching, so a deferred
                    // call later fills this same object.
                    CallMethodResult result = results[ii] = new CallMethodResult();

                    // check if validation is required.
                    if (parent.ValidationRequired)
                    {
                        // BadNodeIdUnknown stays if validation in the second pass fails; a
                        // successful deferred call overwrites it.
                        errors[ii] = StatusCodes.BadNodeIdUnknown;

                        CallOperationState state = new CallOperationState();
                        state.Source = parent;
                        state.Method = method;
                        state.Index = ii;

                        callbacks.Add(state);
                        continue;
                    }

                    // call the method.
                    errors[ii] = Call(systemContext, methodToCall, parent, method, result);
                }

                // With no deferred items there is no second pass.
                if (callbacks.Count == 0)
                {
                    return;
                }

                // validate parents.
                for (int jj = 0; jj < callbacks.Count; jj++)
                {
                    // Deferred calls run in request order after all immediate ones. For example,
                    // if items 0 and 2 need validation, item 1 is called in the first pass, then
                    // items 0 and 2 in the second.
                    CallOperationState state = callbacks[jj];

                    // An item whose parent fails validation keeps BadNodeIdUnknown.
                    if (!ValidateNode(systemContext, state.Source))
                    {
                        continue;
                    }

                    // call the method.
                    CallMethodResult result = results[state.Index];
                    errors[state.Index] = Call(systemContext, methodsToCall[state.Index], state.Source, state.Method, result);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the rest of the batch; errors already set stay as they are.
                Logger.Exception("FdiDataAccessNodeManager::Call:Exception occurred during Call", ex);
            }
        }

        #endregion

        #region Method Dispatch

        /// <summary>
        /// Call the specified method.
        /// </summary>
        protected override ServiceResult Call(ISystemContext context, CallMethodRequest methodToCall, NodeState source, MethodState method, CallMethodResult result)
        {
            ServiceResult sResult = null;
            try
            {
                // A missing method, NodeId or identifier gives BadMethodInvalid before any
                // dispatch.
                if (method == null || method.NodeId == null || method.NodeId.Identifier == null)
                {
                    sResult = StatusCodes.BadMethodInvalid;
                    return sResult;
                }

                Logger.LogInfo($"FdiDataAccessNodeManager::Call:{method?.NodeId}");

                // Method ids are compared as strings with enum values converted to text. A numeric
                // identifier 5 and a string identifier "5" both match an enum member whose value
                // is 5.
                var strMethodId = method.NodeId.Identifier.ToString();

                // Common methods
                if (strMethodId == ((int)CommonFdiMethodIds.Intialize).ToString())
                {
                    // Intialize and Reset are matched first and run for any source node, before
                    // the channel check.
                    sResult = Intialize(methodToCall, result);
                }
                else if (strMethodId == ((int)CommonFdiMethodIds.Reset).ToString())
                {
                    sResult = Reset(methodToCall, result);
                }
                else if (source.NodeId.ToString().Contains("MBTCPChannel ") || source.NodeId.ToString().Contains("MBRTUChannel "))
                {
                    // Channel methods apply only when the source node id text contains
                    // MBTCPChannel or MBRTUChannel followed by a space. GetChannel takes the Guid
                    // from that text, and an empty Guid is rejected with BadMethodInvalid.
                    Guid channelID = GetChannel(source.NodeId.ToString());
                    if (channelID == Guid.Empty)
                    {
                        sResult = StatusCodes.BadMethodInvalid;
                        return sResult;
                    }

                    if (strMethodId == ((int)ModbusMethodIds.Scan).ToString())
                    {
                        sResult = (Scan(methodToCall, result, channelID));
                    }
                    else if (strMethodId == ((int)ModbusMethodIds.ResetScan).ToString())
                    {
                        sResult = (ResetScan(methodToCall, result, channelID));
                    }
                    else if (strMethodId == ((int)ModbusMethodIds.Connect).ToString())
                    {
                        sResult = (Connect(methodToCall, result, channelID));
                    }
                    else if (strMethodId == ((int)ModbusMethodIds.Disconnect).ToString())
                    {
                        sResult = (Disconnect(methodToCall, result, channelID));
                    }
                    else if (strMethodId == ((int)ModbusMethodIds.Transfer).ToString())
                    {
                        sResult = (Transfer(methodToCall, result, channelID));
                    }
                    else
                    {
                        // Any other method on a channel node goes to the base dispatch.
                        sResult = base.Call(context, methodToCall, source, method, result);
                    }
                }
                else
                {
                    // Sources that are not channel nodes use the base dispatch for every method
                    // except the two common ones.
                    sResult = base.Call(context, methodToCall, source, method, result);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Call:Exception occurred during Call", ex);
                // Any exception in dispatch or in a handler becomes BadMethodInvalid.
                sResult = StatusCodes.BadMethodInvalid;
            }

            return sResult;
        }
        #endregion

        #region Method Implementation

        #region Common Methods

        /// <summary>
        /// Intialize the Server
        /// </summary>
        private ServiceResult Intialize(CallMethodRequest method, CallMethodResult result)
        {
            Logger.LogInfo("FdiDataAccessNodeManager:Intialize:(+)");
            // Each handler follows one shape: validate the inputs, describe the outputs, check
            // permission, call the communication server, then publish the code in finally. Returns
            // before the try add no output arguments.
            ServiceResult sResult = StatusCodes.Good;
            StatusCodeCollection inputError = null;
            // On invalid input, only the per-argument status codes are returned, together with
            // BadInvalidArgument.
            if (!ValidateInputArguments(method.InputArguments, out inputError))
            {
                result.InputArgumentResults = inputError;
                Logger.LogError("FdiDataAccessNodeManager::Initialize:Failed to initialize, InputArguments are invalid");
                sResult = StatusCodes.BadInvalidArgument;
                return sResult;
            }

            // On success, inputError is still passed through, carrying whatever
            // ValidateInputArguments set.
            result.InputArgumentResults = inputError;
            string errorDescription = string.Empty;
            int errorCode = 0;
            Argument[] argument = new Argument[]
                {
                    new Argument
                    {
                        Name="ServiceError",
                        DataType=DataTypeIds.Int32,
                        ValueRank=ValueRanks.Scalar
                    }
                };

            // Output-argument variable node that receives the same code and description as the
            // returned argument. A null lookup is tolerated in finally.
            var resultNode = GetVariableNode(NodeIds.INITIALIZE_OUTPUT_ARG_NODE_ID);

            // Validate permissions to perform the requested action.
            if (!ValidateRequest(OperationType.Write))
            {
                Logger.LogError("FdiDataAccessNodeManager::Initialize:User is not permitted to perform this request.");
                sResult = StatusCodes.BadUserAccessDenied;
                return sResult;
            }

            try
            {
                // Initialize the communication server
                FdiStatusCode serverResult = _CommunicationServer.Initialize();
                errorCode = serverResult.ServiceErrorCode;
                errorDescription = serverResult.ServiceErrorDesc;
            }
            catch (InvalidCastException ex)
            {
                // Every exception type maps to Initialization_Failed with its enum description, so
                // the three catches behave the same.
                Logger.Exception("FdiDataAccessNodeManager::Initialize:Exception occurred during intialize", ex);
                errorCode = (int)InitializeServiceErrorCode.Initialization_Failed;
                errorDescription = InitializeServiceErrorCode.Initialization_Failed.GetEnumDescription();
            }
            catch (FileNotFoundException ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Initialize:Exception occurred during intialize", ex);
                errorCode = (int)InitializeServiceErrorCode.Initialization_Failed;
                errorDescription = InitializeServiceErrorCode.Initialization_Failed.GetEnumDescription();
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Initialize:Exception occurred during intialize", ex);
                errorCode = (int)InitializeServiceErrorCode.Initialization_Failed;
                errorDescription = InitializeServiceErrorCode.Initialization_Failed.GetEnumDescription();
            }
            finally
            {
                // finally runs after success and after each catch, so one Int32 output argument is
                // added, for example code 0 with an empty description when the server returns
                // those.
                argument[0].Description = errorDescription;
                argument[0].Value = new Variant(errorCode);
                if (resultNode != null)
                {
                    resultNode.Value = argument;
                }
                result.OutputArguments.Add(new Variant(errorCode));

                resultNode = null;
                Logger.LogInfo("FdiDataAccessNodeManager:Intialize:(-)");
            }

            return sResult;
        }

        /// <summary>
        /// Restart the Server
        /// </summary>
        private ServiceResult Reset(CallMethodRequest method, CallMethodResult result)
        {
            Logger.LogInfo("FdiDataAccessNodeManager:Reset:(+)");
            ServiceResult sResult = StatusCodes.Good;
            StatusCodeCollection inputError = null;
            if (!ValidateInputArguments(method.InputArguments, out inputError))
            {
                result.InputArgumentResults = inputError;
                Logger.LogError("FdiDataAccessNodeManager::Reset:Failed Reset operation, InputArguments are invalid");
                sResult = StatusCodes.BadInvalidArgument;
                return sResult;
            }
            result.InputArgumentResults = inputError;
            Argument[] argument = new Argument[]
                {
                    new Argument
                    {
                        Name="ServiceError",
                        DataType=DataTypeIds.Int32,
                        ValueRank=ValueRanks.Scalar
                    }
                };
            // If the node is not a BaseVariableState, the cast yields null and the node update in
            // finally is skipped.
            var resultNode = GetVariableNode(NodeIds.RESET_OUTPUT_ARG_NODE_ID) as BaseVariableState;


            string errorDescription = string.Empty;
            int errorCode = 0;

            // Validate permissions to perform the requested action.
            if (!ValidateRequest(OperationType.Write))
            {
                Logger.LogError("FdiDataAccessNodeManager::Reset:User is not permitted to perform this request.");
                sResult = StatusCodes.BadUserAccessDenied;
                return sResult;
            }

            try
            {
                // A null _CommunicationServer, as after ShutDown or a failed address space build,
                // ends up in the NullReferenceException catch.
                FdiStatusCode serverResult = _CommunicationServer.Reset();
                errorCode = serverResult.ServiceErrorCode;
                errorDescription = serverResult.ServiceErrorDesc;
            }
            catch (NullReferenceException ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Reset:Exception occured during reset", ex);
                // A failure sets Reset_Failed in the output argument while the returned status
                // stays Good; the returned status reflects only the argument and permission
                // checks.
                errorCode = (int)ResetServiceErrorCode.Reset_Failed;
                errorDescription = ResetServiceErrorCode.Reset_Failed.GetEnumDescription();
                return sResult;

            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Reset:Exception occured during reset", ex);
                errorCode = (int)ResetServiceErrorCode.Reset_Failed;
                errorDescription = ResetServiceErrorCode.Reset_Failed.GetEnumDescription();
                return sResult;
            }
            finally
            {
                // This finally block still publishes the code after a return inside a catch,
                // because finally runs before the method returns.
                argument[0].Description = errorDescription;
                argument[0].Value = new Variant(errorCode);
                if (resultNode != null)
                {
                    resultNode.Value = argument;
                }
                result.OutputArguments.Add(new Variant(errorCode));
                argument = null;
                Logger.LogInfo("FdiDataAccessNodeManager:Reset:(-)");
            }

            return sResult;
        }

        #endregion

        #region Method Invocations

        /// <summary>
        /// Scan
        /// </summary>
        private ServiceResult Scan(CallMethodRequest method, CallMethodResult result, Guid channelID)
        {
            Logger.LogInfo($"FdiDataAccessNodeManager::Scan:(+), channelID =>{channelID}");
            ServiceResult sResult = StatusCodes.Good;

            StatusCodeCollection inputError;
            if (!ValidateInputArguments(method.InputArguments, out inputError))
            {
                result.InputArgumentResults = inputError;
                Logger.LogError("FdiDataAccessNodeManager::Scan:Failed to Scan operation, InputArguments are invalid");
                sResult = StatusCodes.BadInvalidArgument;
                return sResult;
            }
            result.InputArgumentResults = inputError;
            // Two output arguments in a fixed order, topology XML first and ServiceError second,
            // and result.OutputArguments receives them in the same order.
            Argument[] argument = new Argument[]
                {
                    new Argument
                    {
                        Name="TopologyScanResult",
                        DataType=DataTypeIds.XmlElement,
                        ValueRank=ValueRanks.Scalar
                    },
                    new Argument
                    {
                        Name="ServiceError",
                        DataType=DataTypeIds.Int32,
                        ValueRank=ValueRanks.Scalar
                    }
                };
            var resultNode = GetVariableNode(NodeIds.SCAN_OUTPUT_ARG_NODE_ID) as BaseVariableState;

            string errorDescription = string.Empty;
            int errorCode = 0;
            // Stays null if Scan throws before setting it; a null XmlElement variant is then
            // published.
            XmlElement topologyScanResult = null;

            // Validate permissions to perform the requested action.
            if (!ValidateRequest(OperationType.Read))
            {
                Logger.LogError("FdiDataAccessNodeManager::Scan:User is not permitted to perform this request.");
                sResult = StatusCodes.BadUserAccessDenied;
                return sResult;
            }

            try
            {
                // The topology comes back through the out parameter, and the status code and
                // description come back in FdiStatusCode.
                FdiStatusCode serverResult = _CommunicationServer.Scan(channelID, out topologyScanResult);

                errorCode = serverResult.ServiceErrorCode;
                errorDescription = serverResult.ServiceErrorDesc;
            }
            catch (ArgumentNullException ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Scan:Exception occurred during scan", ex);
                errorCode = (int)ScanServiceErrorCode.Scan_Failed;
                errorDescription = ScanServiceErrorCode.Scan_Failed.GetEnumDescription();
                return sResult;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::Scan:Exception occurred during scan", ex);
                errorCode = (int)ScanServiceErrorCode.Scan_Failed;
                errorDescription = ScanServiceErrorCode.Scan_Failed.GetEnumDescription();
                return sResult;
            }
            finally
            {
                // Both outputs are added here on success and on failure, so once the try is
                // reached the result holds two arguments.
                argument[0].Value = new Variant(topologyScanResult);
                result.OutputArguments.Add(new Variant(topologyScanResult));
                argument[1].Description = errorDescription;
                argument[1].Value = new Variant(errorCode);
                result.OutputArguments.Add(new Variant(errorCode));
                if (resultNode != null)
                {
                    resultNode.Value = argument;
                }
                argument = null;
                Logger.LogInfo($"FdiDataAccessNodeManager::Scan:(-),channelID =>{channelID}");
            }

            return sResult;
        }

        /// <summary>
        /// Reset Scan
        /// </summary>
        private ServiceResult ResetScan(CallMethodRequest method, CallMethodResult result, Guid channelID)
        {
            Logger.LogInfo($"FdiDataAccessNodeManager::ResetScan:(+), channelID =>{channelID}");

            ServiceResult sResult = StatusCodes.Good;

            StatusCodeCollection inputError;
            if (!ValidateInputArguments(method.InputArguments, out inputError))
            {
                result.InputArgumentResults = inputError;
                Logger.LogError("FdiDataAccessNodeManager::ResetScan:Failed ResetScan operation, InputArguments are invalid");
                sResult = StatusCodes.BadInvalidArgument;
                return sResult;
            }
            result.InputArgumentResults = inputError;

            // Not cast, unlike in Reset and Scan, so whatever node GetVariableNode returns
            // receives the arguments.
            var resultNode = GetVariableNode(NodeIds.RESET_SCAN_OUTPUT_ARG_NODE_ID);

            Argument[] argument = new Argument[]
                {
                    new Argument
                    {
                        Name="ServiceError",
                        DataType=DataTypeIds.Int32,
                        ValueRank=ValueRanks.Scalar
                    }
                };
            string errorDescription = String.Empty;
            int errorCode = 0;

            // Validate permissions to perform the requested action.
            if (!ValidateRequest(OperationType.Write))
            {
                Logger.LogError("FdiDataAccessNodeManager::ResetScan:User is not permitted to perform this request.");
                sResult = StatusCodes.BadUserAccessDenied;
                return sResult;
            }

            try
            {
                // Only the channel Guid is passed, and the code and description come back in
                // FdiStatusCode.
                FdiStatusCode serverResult = _CommunicationServer.ResetScan(channelID);
                errorCode = serverResult.ServiceErrorCode;
                errorDescription = serverResult.ServiceErrorDesc;
            }
            catch (ArgumentNullException ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::ResetScan:Exception occurred during ResetScan", ex);
                // Any exception maps to Reset_Scan_Failed, while the returned status stays Good.
                errorCode = (int)ResetScanServiceErrorCode.Reset_Scan_Failed;
                errorDescription = ResetScanServiceErrorCode.Reset_Scan_Failed.GetEnumDescription();
                return sResult;
            }
            catch (Exception ex)
            {
                Logger.Exception("FdiDataAccessNodeManager::ResetScan:Exception occurred during ResetScan", ex);
                errorCode = (int)ResetScanServiceErrorCode.Reset_Scan_Failed;
                errorDescription = ResetScanServiceErrorCode.Reset_Scan_Failed.GetEnumDescription();
                return sResult;
            }
            finally
            {
                // As in the other handlers, the single ServiceError output is published here after
                // success or after a catch.
                argument[0].Description = errorDescription;
                argument[0].Value = new Variant(errorCode);
                if (resultNode != null)
                {
                    resultNode.Value = argument;
                }
                result.OutputArguments.Add(new Variant(errorCode));
                argument = null;
                Logger.LogInfo($"FdiDataAccessNodeManager::ResetScan:(-),channelID =>{channelID}");
            }
            return sResult;
        }
        #endregion
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Handles the requests for the GPE device.
/// Creates the device requests and evaluates the responses of the GPE device.
/// </summary>
public class GpeRequestHandler : GpeProtocolBase, IWriteHandler
{
    #region Fields

    /// <summary>
    /// The command handler that resolves the write values and parses the responses.
    /// </summary>
    private readonly ICommandHandler commandHandler;

    /// <summary>
    /// The configuration settings
    /// </summary>
    private readonly IConfigurationSettings configurationSettings;

    /// <summary>
    /// Gets or sets the command selector locator.
    /// </summary>
    private ICommandBuilderFactory CommandSelectorLocator { get; set; }

    /// <summary>
    /// Gets or sets the circular dependency checker.
    /// </summary>
    private ICircularDependencyChecker CircularDependencyChecker { get; set; }

    /// <summary>
    /// Gets the type of the protocol.
    /// </summary>
    /// <value>
    /// The type of the protocol.
    /// </value>
    public Type ValueType { get; private set; }

    #endregion Fields

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="GpeRequestHandler" /> class.
    /// </summary>
    /// <param name="commandSelectorLocator">The command selector locator.</param>
    /// <param name="aWorkspace">The workspace.</param>
    /// <param name="aEddService">The edd service.</param>
    /// <param name="hartItemsParser">The command handler.</param>
    /// <param name="aLogger">The logger.</param>
    /// <param name="aConfigurationSettings">The configuration settings.</param>
    /// <param name="circularDependencyChecker">The circular dependency checker.</param>
    /// <exception cref="ArgumentNullException">
    /// commandSelectorLocator
    /// or hartItemsParser
    /// or circularDependencyChecker
    /// </exception>
    public GpeRequestHandler(ICommandBuilderFactory commandSelectorLocator,
                             IWorkspaceDirector aWorkspace,
                             IEddService aEddService,
                             ICommandHandler hartItemsParser,
                             ILogger aLogger,
                             IConfigurationSettings aConfigurationSettings,
                             ICircularDependencyChecker circularDependencyChecker)
        : base(aWorkspace, aEddService, aLogger)
    {
        if (commandSelectorLocator == null)
        {
            throw new ArgumentNullException(nameof(commandSelectorLocator));
        }
        if (hartItemsParser == null)
        {
            throw new ArgumentNullException(nameof(hartItemsParser));
        }
        if (circularDependencyChecker == null)
        {
            throw new ArgumentNullException(nameof(circularDependencyChecker));
        }

        this.configurationSettings = aConfigurationSettings;

        this.CommandSelectorLocator = commandSelectorLocator;
        this.ValueType = typeof(GpeProtocol);

        this.commandHandler = hartItemsParser;

        this.CircularDependencyChecker = circularDependencyChecker;
        this.IsDataSolicitationRequest = false;
    }

    #endregion Constructor

    #region Methods

    /// <summary>
    /// Creates a new request that should be added to device requests.
    /// </summary>
    /// <param name="systemid">The resource id.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="requestValue">The request value.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="operation">The operation.</param>
    /// <param name="requestRouter">The request router.</param>
    /// <param name="result">The result.</param>
    /// <param name="id">The result id.</param>
    /// <returns>
    /// The device request, or null if the request router resolved the request.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    /// systemId
    /// or referenceIdentifier
    /// </exception>
    public AsyncRefIdPair CreateWriteRequest(SystemId systemid,
                                       IdedValueItemReferenceIdentifier referenceIdentifier,
                                       WriteValueInfo requestValue,
                                       CallHandleContext callContext,
                                       RequestOperation operation,
                                       ref IItemValueProvider requestRouter,
                                       AsyncResult<GetSourceValueResult> result,
                                       uint id)
    {
        if (systemid == null)
        {
            throw new ArgumentNullException("systemId");
        }

        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(referenceIdentifier));
        }

        GpeOperationContext deviceRequest = new GpeOperationContext(referenceIdentifier, null, null, operation, callContext);

        // When the router resolves the request, for example by joining it to a pending read of the
        // same value, no new device request is built and null is returned.
        if (requestRouter.TryHandleCall(referenceIdentifier, result, deviceRequest, callContext))
        {
            return null;
        }

        ICallContext icc = this.Workspace.CallContextManager.GetCallContext(callContext.CallHandle);

        try
        {
            this.VerifyCallHandleContext(referenceIdentifier.ToFullReferenceIdentifier(), callContext, operation);
            RequestContext transDef =
                this.GetDefinition(systemid, referenceIdentifier.ToFullReferenceIdentifier(), operation, requestValue, callContext, out string transStr, out byte[] commandStream);

            List<ParameterTypeAndSize> paramDefSendList = new List<ParameterTypeAndSize>();
            foreach (IdedValueItemReferenceIdentifier paramSendID in ((IdentifiedValueProvider)transDef).GetInputIdentifiers())
            {
                ParameterTypeAndSize paramDef = this.EddService.GetParameterTypeAndSize(paramSendID, callContext);
                paramDefSendList.Add(paramDef);
            }

            List<ParameterTypeAndSize> paramDefReceiveList = new List<ParameterTypeAndSize>();
            foreach (IdedValueItemReferenceIdentifier paramReceiveID in ((IdentifiedValueProvider)transDef).GetOutputIdentifiers())
            {
                ParameterTypeAndSize paramDef = this.EddService.GetParameterTypeAndSize(paramReceiveID, callContext);
                paramDefReceiveList.Add(paramDef);
            }

            GpeRequestData requestData = new GpeRequestData(transStr, paramDefSendList, paramDefReceiveList, commandStream, 0u, 0u);

            deviceRequest.Initialize(transDef, requestData);

            // The command id is recorded only after the request is fully initialized, so a failed
            // build leaves no request id in the dependency recorder.
            icc.DependencyRecorder.RecordRequestId(((CommandRequest)transDef).GetTransaction().CommandItemId);
        }
        catch (ObjectDisposedException)
        {
            throw;
        }
        catch (Exception e)
        {
            // On failure every other read waiting on the same value handle is completed with the
            // exception, so none of them waits forever. The caller's own result is skipped because
            // the rethrow reports the failure to it.
            foreach (ResultPair reference
                     in requestRouter.LookupItem(deviceRequest.Name).ResultPairs)
            {
                // Skip the result that belongs to this request
                if (reference.Result == result)
                {
                    continue;
                }

                reference.Result.SetAsCompleted(null, e, false);
            }

            throw;
        }

        return deviceRequest;
    }

    /// <summary>
    /// Processes the response of the device.
    /// </summary>
    /// <param name="deviceRequest">The device request.</param>
    /// <param name="responseBase">The response base.</param>
    /// <param name="valueDataItems">The value data items.</param>
    /// <param name="bytesRead">The response code of the device.</param>
    /// <returns>The quality of the communication result.</returns>
    /// <exception cref="ArgumentNullException">deviceRequest or responseBase</exception>
    /// <exception cref="StatusException">The request or the response has the wrong type.</exception>
    public DataQuality ParseResponseQuality(
        AsyncRefIdPair deviceRequest,
        ResponseBase responseBase,
        out List<ParsedResponseEntry> valueDataItems,
        out long bytesRead)
    {
        // Input validation
        if (deviceRequest == null)
        {
            throw new ArgumentNullException(nameof(deviceRequest));
        }

        if (responseBase == null)
        {
            throw new ArgumentNullException(nameof(responseBase));
        }

        bytesRead = 0;

        GpeOperationContext deviceRequestObject = deviceRequest as GpeOperationContext;
        if (deviceRequestObject == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        GpeResponseData gpeResponse = responseBase as GpeResponseData;
        if (gpeResponse == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        // A non-zero link status means no valid reply arrived. Every referenced item gets a
        // communication-error quality and the response is not parsed.
        if (gpeResponse.Status != 0)
        {
            GpeCommunicationStatus communicationStatus = new GpeCommunicationStatus(
                gpeResponse.Status,
                deviceRequestObject.RequestSide.Mode);

            valueDataItems = new List<ParsedResponseEntry>();
            foreach (IdedValueItemReferenceIdentifier reference in deviceRequest.GetReferences())
            {
                valueDataItems.Add(new DdValueItem(
                    reference,
                    null,
                    new DataQuality(QualityEnum.DeviceCommunicationError, communicationStatus, QualityEnum.Good)));
            }

            return new DataQuality(QualityEnum.DeviceCommunicationError, communicationStatus, QualityEnum.Good);
        }

        RequestContext requestContext = deviceRequestObject.RequestSide;
        CallHandleContext callContext = deviceRequestObject.CallContext;
        RequestBase requestData = deviceRequestObject.Request;

        bool parsed = this.commandHandler.TryProcessCommandResponse(
            requestData,
            requestContext,
            gpeResponse,
            this.Workspace,
            callContext,
            out valueDataItems);
        // bytesRead carries the device response code, not a byte count. Zero means success.
        bytesRead = gpeResponse.ResponseCode;

        if (bytesRead == 0)
        {
            return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        }

        CommandResponseCode code = this.EddService.GetCommandResponseCodeByCommandItemId(
            callContext,
            requestContext.GetRequestId(),
            ((CommandRequest)requestContext).GetTransaction().TransactionNumber,
            (byte)bytesRead);

        if (code.Type == ResponseCodeType.Success)
        {
            return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        }

        DeviceResponseStatus deviceResponseStatus = new DeviceResponseStatus(code, requestContext.GetRequestId());
        DataQuality responseQuality;

        // StatusError is used only when parsing failed and the code is a warning or an error. Any other
        // non-success code gives Uncertain.
        if (!parsed && (code.Type == ResponseCodeType.MiscWarning || code.Type == ResponseCodeType.MiscError))
        {
            responseQuality = new DataQuality(QualityEnum.StatusError, deviceResponseStatus, QualityEnum.Good);
        }
        else
        {
            responseQuality = new DataQuality(QualityEnum.Uncertain, deviceResponseStatus, QualityEnum.Good);
        }

        // Only items whose quality already shows an error take the response quality. Items that
        // parsed well keep their own quality.
        for (int itemIndex = 0; itemIndex < valueDataItems.Count; itemIndex++)
        {
            if (valueDataItems[itemIndex] is DdValueItem responseItem && responseItem.Quality.IsError)
            {
                valueDataItems[itemIndex] = new DdValueItem(responseItem.ReferenceId, responseItem.Value, responseQuality);
            }
        }

        // The overall result stays Good when the device returns an error code, because the code
        // is reported through the quality of each item.
        return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
    }

    /// <summary>
    /// Gets the actual index if the item is an array.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="arrayItemId">The array item identifier.</param>
    /// <param name="inIndex">In index.</param>
    /// <returns>The item ID id</returns>
    /// <exception cref="StatusException">ArrayIndexNotFound</exception>
    private uint GetIDOfIndexVariable(
        CallHandleContext context,
        IdedValueItemReferenceIdentifier id,
        IdedValueItemReferenceIdentifier arrayItemId,
        uint inIndex)
    {
        try
        {
            // A non-zero index is taken as already known and returned unchanged.
            if (inIndex != 0)
            {
                return inIndex;
            }

            IEnumerable<ReferenceIdentifierElement> keyElements = id.ValueAccessKey.KeyElements;

            if (!keyElements.Any(x => x.ItemType == ItemTypeEnum.Index))
            {
                return inIndex;
            }

            var specifier = new AttributeSpecifier[] {
                new AttributeSpecifier(AttributeNameEnum.IndexedItemId) };

            var eddAttributesSpecifier = new EddAttributesSpecifier(
                arrayItemId,
                specifier,
                context);

            AttributeResult[] resultsArray = this.EddService.GetAttributes(eddAttributesSpecifier).ToArray();

            if (!resultsArray.Any())
            {
                throw new StatusException(
                    new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.EvaluationFailed),
                    $"Empty result from getting indexed item id of index variable {arrayItemId}.");
            }

            if (!resultsArray[0].Status.IsSuccessful)
            {
                throw new StatusException(
                    resultsArray[0].Status,
                    $"Status from getting indexed item id of index variable {arrayItemId}.");
            }

            uint indexVariableId = Convert.ToUInt32(resultsArray[0].Value);

            int counter = 0;

            foreach (ReferenceIdentifierElement keyElement in id.ValueAccessKey.KeyElements)
            {
                if (keyElement.ItemId == indexVariableId && keyElement.ItemType == ItemTypeEnum.Index)
                {
                    // The matching Index element is followed by one more key element before the
                    // element whose ItemId is the concrete index, so the value is read two places
                    // ahead. Example: elements [Index(id=V), X, Item(5)] give 5. If the Index
                    // element is among the last two, ElementAt throws.
                    return id.ValueAccessKey.KeyElements.ElementAt(counter + 2).ItemId;
                }

                ++counter;
            }
        }
        catch (ObjectDisposedException)
        {
            // When the workspace is disposed, zero is returned, which means no index was found.
            inIndex = 0;
        }

        return inIndex;
    }

    /// <summary>
    /// Gets the command definition to be executed.
    /// </summary>
    /// <param name="systemId">The resource id.</param>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="requestOperation">The request operation.</param>
    /// <param name="aWriteValueInfo">The write value information.</param>
    /// <param name="callContext">The call handle.</param>
    /// <param name="transactionString">The transaction string.</param>
    /// <param name="commandStream">The command stream.</param>
    /// <returns>The request context of the command.</returns>
    /// <exception cref="ArgumentNullException">
    /// systemId
    /// or referenceIdentifier
    /// </exception>
    /// <exception cref="StatusException">
    /// No command found for the variable
    /// </exception>
    private RequestContext GetDefinition(
        SystemId systemId,
        IdedValueItemReferenceIdentifier referenceIdentifier,
        RequestOperation requestOperation,
        WriteValueInfo aWriteValueInfo,
        CallHandleContext callContext,
        out string transactionString,
        out byte[] commandStream)
    {
        ICallContext icc;

        List<Status> statusInfo;

        if (systemId == null)
        {
            throw new ArgumentNullException(nameof(systemId));
        }
        if (referenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(referenceIdentifier));
        }

        icc = this.Workspace.CallContextManager.GetCallContext(callContext.CallHandle);

        ICommandListBuilder resolver = this.CommandSelectorLocator.GetCommandListBuilder(systemId, referenceIdentifier, requestOperation);
        if (resolver == null)
        {
            throw new StatusException(
                new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NoCommandResolver));
        }

        // The commands that would cause a cycle are taken from the recorder before filtering, so
        // the resolver can leave them out of the candidate list.
        IEnumerable<CommandListElement> circularCommands = this.CircularDependencyChecker.GetCircularDependencyCausingCommands(
                icc.DependencyRecorder);

        IEnumerable<CommandListElement> commandList = this.EddService.GetCommandList(referenceIdentifier, requestOperation, callContext);

        commandList = resolver.BuildCommandList(systemId, referenceIdentifier, requestOperation, commandList, circularCommands);

        statusInfo = new List<Status>();

        // Commands are tried in the order the resolver returns them, and the first one that
        // contains the variable wins. A failure in one command is logged and its status collected,
        // and the loop moves on to the next command. Only ObjectDisposedException ends the search
        // at once.
        foreach (CommandListElement element in commandList)
        {
            icc.DependencyRecorder.RecordCommandStart(element);

            try
            {
                foreach (CommandIndex index in element.CommandIndices)
                {
                    // uint.MaxValue marks a command index that carries no value to set, so no
                    // index variable is written for it.
                    if (index.IndexValue != uint.MaxValue)
                    {
                        var indexValue = this.GetIDOfIndexVariable(
                            callContext,
                            referenceIdentifier,
                            index.IndexRefId,
                            index.IndexValue);
                        icc.SetValue(
                            index.IndexRefId,
                            indexValue & 0x7fff);
                    }
                }

                // The check runs after the index variables are set and after RecordCommandStart,
                // so the recorder already holds this command. A command that would close a
                // dependency cycle is skipped, and the finally block still records its end.
                if (this.CircularDependencyChecker.CheckForCommandRecordCircularDependency(icc.DependencyRecorder))
                {
                    continue;
                }

                EddServiceCommandTransactionDefinition def;
                def = this.EddService.GetCommandTransactionDefinitionByItemId(callContext, element.CommandId, element.TransactionNumber);
                bool inRequest = false;

                if (requestOperation == RequestOperation.Read)
                {
                    foreach (CommandDataItem reqItem in ((List<CommandDataItem>)def.Transaction.RequestItems))
                    {
                        if (!(reqItem is ReferenceItem referenceItem))
                        {
                            continue;
                        }

                        if (referenceItem.ReferenceIdentifier
                            .ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier))
                        {
                            inRequest = true;
                            break;
                        }
                    }
                }

                // A read command must not need the variable in its request
                if (inRequest)
                {
                    continue;
                }

                IProtocol iprot = new GpeProtocol();

                if (!def.Transaction.IsContainingItem(iprot, referenceIdentifier, requestOperation))
                {
                    continue;
                }

                RequestOperation op = (RequestOperation)def.GetFeature(FeatureType.CmdOperation).Value;
                transactionString = (string)def.GetFeature(FeatureType.Header).Value;
                string symbolName = (string)def.GetFeature(FeatureType.SymbolName).Value;

                RequestContext toBeFilled = new RequestContext(transactionString, op, def.Transaction, symbolName, def.Transaction.CommandItemId);

                this.commandHandler.EncodeWriteCommand(toBeFilled, this.Workspace, aWriteValueInfo, callContext, out commandStream);

                return toBeFilled;
            }
            catch (StatusException exception)
            {
                if (exception.Status != null)
                    statusInfo.Add(exception.Status);
                this.Logger.Log(new LogEntry("Exception while trying to get the Command Definition for the variable requested",
                    new List<string> { "General", "ConfigurationManager", "Configuration" },
                    new Dictionary<string, object>()
                    {
                        { "Exception", exception },
                        { "IdedValueItemReferenceIdentifier", referenceIdentifier },
                        { "CommandListElement", element },
                        {"DependencyRecorder", icc.DependencyRecorder }
                    },
                    TraceEventType.Warning));
            }
            catch (ObjectDisposedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                statusInfo.Add(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnexpectedError));
                this.Logger.Log(new LogEntry("Exception while trying to get the Command Definition for the variable requested",
                    new List<string> { "General", "ConfigurationManager", "Configuration" },
                    new Dictionary<string, object>()
                    {
                        { "Exception", ex },
                        { "IdedValueItemReferenceIdentifier", referenceIdentifier },
                        { "CommandListElement", element },
                        {"DependencyRecorder", icc.DependencyRecorder }
                    },
                    TraceEventType.Warning));
            }
            finally
            {
                // RecordCommandEnd runs on every path, including continue, return and rethrow, so
                // each start in the dependency recorder is paired with an end.
                icc.DependencyRecorder.RecordCommandEnd(element);
            }
        }

        this.Logger.Log(new LogEntry("Unable to find a command for the variable requested",
            new List<string> { "General", "ConfigurationManager", "Configuration" },
            new Dictionary<string, object>()
            {
                {"DependencyRecorder", icc.DependencyRecorder }
            },
            TraceEventType.Warning));

        // Reached when no command matched or every command failed. The statuses collected from the
        // failed commands travel with the thrown status.
        throw new StatusException(
            new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NoESCAProtocolCommands, statusInfo));
    }

    /// <summary>
    /// Sends a direct request. GPE connections don't support direct requests.
    /// </summary>
    /// <param name="callContext">The call handle context.</param>
    /// <param name="payload">The payload.</param>
    /// <returns>Never returns.</returns>
    /// <exception cref="InvalidOperationException">Always.</exception>
    public OperationRequest CreateSendRequest(CallHandleContext callContext, SendRequestPayload payload)
    {
        throw new InvalidOperationException("GPE does not support direct requests");
    }

    /// <summary>
    /// Creates a request for the given command.
    /// </summary>
    /// <param name="callContext">The call handle context.</param>
    /// <param name="commandId">The command identifier.</param>
    /// <returns>The device request for the command.</returns>
    public OperationRequest CreateReadRequest(CallHandleContext callContext, uint commandId)
    {
        string symbolName;
        string transactionString;

        ICallContext icc;

        // Transaction number 0 is always used here.
        EddServiceCommandTransactionDefinition ecsd = this.EddService.GetCommandTransactionDefinitionByItemId(callContext, commandId, 0);
        List<ParameterTypeAndSize> paramDefSendList;
        List<ParameterTypeAndSize> paramDefReceiveList;

        // When no operation feature is defined, op stays 0 and the command string stays empty.
        RequestOperation op = 0;

        IFeature direction = ecsd.GetFeature(FeatureType.CmdOperation);

        if (direction.IsDefined)
        {
            op = (RequestOperation)direction.Value;
        }

        transactionString = "";
        IFeature commandStringFeature = ecsd.GetFeature(FeatureType.Header);

        if (commandStringFeature.IsDefined)
        {
            transactionString = (string)commandStringFeature.Value;
        }

        symbolName = this.EddService.GetSymbolNameFromItemId(new ItemId(commandId), callContext);

        RequestContext trans = new RequestContext(transactionString, op, ecsd.Transaction, symbolName, commandId);

        // Tell the context to remember the request we are making
        icc = this.Workspace.CallContextManager.GetCallContext(callContext.CallHandle);

        // The command stream is resolved with no write values, so this request only reads.
        this.commandHandler.EncodeWriteCommand(trans, this.Workspace, null, callContext, out byte[] commandStream);
        icc.DependencyRecorder.RecordRequestId(commandId);

        paramDefSendList = new List<ParameterTypeAndSize>();

        foreach (IdedValueItemReferenceIdentifier paramSendID in ((IdentifiedValueProvider)trans).GetInputIdentifiers())
        {
            ParameterTypeAndSize paramDef = this.EddService.GetParameterTypeAndSize(paramSendID, callContext);
            paramDefSendList.Add(paramDef);
        }

        paramDefReceiveList = new List<ParameterTypeAndSize>();

        foreach (IdedValueItemReferenceIdentifier paramReceiveID in ((IdentifiedValueProvider)trans).GetOutputIdentifiers())
        {
            ParameterTypeAndSize paramDef = this.EddService.GetParameterTypeAndSize(paramReceiveID, callContext);
            paramDefReceiveList.Add(paramDef);
        }

        GpeRequestData requestData = new GpeRequestData(transactionString, paramDefSendList, paramDefReceiveList, commandStream, 0u, 0u);

        // This request has no reference identifiers. The RequestContext is passed directly, so
        // Initialize is not needed.
        return new GpeOperationContext(null, trans, requestData, op, callContext);
    }

    /// <summary>
    /// Tries to get the next payload. GPE connections don't implement this, so it is not available
    /// </summary>
    /// <param name="outdeviceRequest">The payload.</param>
    /// <returns>A boolean indicating if a payload is available.</returns>
    public bool TryGetPayload(out SendRequestPayload outdeviceRequest)
    {
        outdeviceRequest = null;

        return false;
    }

    /// <summary>
    /// Gets the list of variable dependencies from the command.
    /// </summary>
    /// <param name="callContext">The call handle context.</param>
    /// <param name="wasHandled">list of variables to find</param>
    /// <param name="toBeHandled">variable dependencies found in the command</param>
    /// <returns>True if we handled the list of variables</returns>
    public bool TryGetPendingReferences(CallHandleContext callContext,
                                     List<IdedValueItemReferenceIdentifier> wasHandled,
                                     out List<IdedValueItemReferenceIdentifier> toBeHandled)
    {
        toBeHandled = null;
        return false;
    }

    /// <summary>
    /// Orders the values to write: commanded items first, then all others.
    /// </summary>
    /// <param name="list">List of value information (variables with values to write).</param>
    /// <param name="aCallHandle">The call handle context.</param>
    /// <returns>List of value information.</returns>
    public IEnumerable<WriteValueInfo> FilterWriteValues(
        IEnumerable<WriteValueInfo> list,
        CallHandleContext aCallHandle)
    {
        List<WriteValueInfo> remainingValues = list.ToList();

        List<WriteValueInfo> orderedValues = new List<WriteValueInfo>();

        if (!remainingValues.Any())
        {
            // Nothing to write
            return orderedValues;
        }

        List<IdedValueItemReferenceIdentifier> allCommandedItems = new List<IdedValueItemReferenceIdentifier>();

        // Only the first entry decides whether the values are local. For local values no commanded
        // items are looked up, and the order of the list stays as it was.
        if (!remainingValues.First().IsLocal)
        {
            allCommandedItems = this.GetIDsFromCommandedItems(aCallHandle).ToList();
        }

        foreach (IdedValueItemReferenceIdentifier commandedItem in allCommandedItems)
        {
            foreach (WriteValueInfo valueInfo in remainingValues)
            {
                if (commandedItem.ValueAccessKeyEquals(valueInfo.ValueIdentifier))
                {
                    orderedValues.Add(valueInfo);
                    // Removing the entry inside the inner loop is allowed only because of the
                    // break that follows, which stops the enumeration before it goes on. Each
                    // commanded item moves at most one matching value to the front.
                    remainingValues.Remove(valueInfo);
                    break;
                }
            }
        }

        // Values that no commanded item matches follow in their original order.
        orderedValues.AddRange(remainingValues);

        return orderedValues;
    }

    /// <summary>
    /// Gets the parent reference of the given item.
    /// </summary>
    /// <param name="idedValueItemReferenceIdentifier">The ided value item reference identifier.</param>
    /// <param name="callHandleContext">The call handle context.</param>
    /// <returns>Always null</returns>
    public IdedValueItemReferenceIdentifier ResolveReference(
        IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
        CallHandleContext callHandleContext)
    {
        return null;
    }

    /// <summary>
    /// Gets the status of the response.
    /// </summary>
    /// <param name="deviceRequest">The device request.</param>
    /// <param name="responseBase">The response base.</param>
    /// <param name="communicationResponse">The communication response.</param>
    /// <returns>The status</returns>
    /// <exception cref="StatusException">The request or the response has the wrong type.</exception>
    public Status InterpretCommunicationResult(AsyncRefIdPair deviceRequest, ResponseBase responseBase, out CommunicationResponse communicationResponse)
    {
        GpeResponseData gpeResponse = responseBase as GpeResponseData;

        if (gpeResponse == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        GpeOperationContext deviceRequestObject = deviceRequest as GpeOperationContext;

        if (deviceRequestObject == null)
        {
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
        }

        // The same rules as in ProcessResponse: a non-zero link status gives NoValidResult, and a
        // response code of zero or a success code gives the default status.
        if (gpeResponse.Status != 0)
        {
            communicationResponse = new GpeCommunicationStatus(
                gpeResponse.Status,
                deviceRequestObject.RequestSide.Mode);

            return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.NoValidResult);
        }

        RequestContext requestContext = deviceRequestObject.RequestSide;
        CallHandleContext callContext = deviceRequestObject.CallContext;
        uint responseCode = gpeResponse.ResponseCode;

        if (responseCode == 0)
        {
            communicationResponse = null;
            return new ConfigurationStatus();
        }

        CommandResponseCode code = this.EddService.GetCommandResponseCodeByCommandItemId(
            callContext,
            requestContext.GetRequestId(),
            ((CommandRequest)requestContext).GetTransaction().TransactionNumber,
            (byte)responseCode);

        if (code.Type == ResponseCodeType.Success)
        {
            communicationResponse = null;
            return new ConfigurationStatus();
        }

        // The description and help are translated into the caller's language before they are put
        // in the status.
        string description = this.EddService.GetStringTranslation(code.Description, callContext.Context.LanguageName);
        string help = this.EddService.GetStringTranslation(code.Help, callContext.Context.LanguageName);

        communicationResponse = new DeviceResponseStatus(
            new CommandResponseCode(code.Value, code.Type, description, help),
            requestContext.GetRequestId());

        if (code.Type == ResponseCodeType.MiscError || code.Type == ResponseCodeType.MiscWarning)
        {
            return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceResponseError);
        }

        // A response code type that is neither success, warning nor error is reported as unknown.
        return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnknownResponseCode);
    }

    /// <summary>
    /// Gets the identifiers of the commanded items.
    /// </summary>
    /// <param name="callContext">The context.</param>
    /// <returns>The identifiers for the variables of the upload list</returns>
    private IEnumerable<IdedValueItemReferenceIdentifier> GetIDsFromCommandedItems(CallHandleContext callContext)
    {
        var returnData = new List<IdedValueItemReferenceIdentifier>();

        try
        {
            // The items named by "upload_variables" are the commanded items. When the symbol is
            // undefined or the item does not exist, the list is empty and the write order stays as
            // it was.
            var itemId = this.EddService.GetItemIdFromSymbolName("upload_variables", callContext);

            if (!itemId.IsDefined)
            {
                return returnData;
            }

            if (!this.EddService.DoItemsExist(new List<ItemId> { itemId }, callContext).First())
            {
                return returnData;
            }

            var eddServiceParameter = new List<ReferenceIdentifierElement>()
            {
                new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId.Id),
                new ReferenceIdentifierElement(ItemTypeEnum.Member, 0u)
            };

            var specifier = new EddChildrenSpecifier(
                new AttributeKeywordReferenceIdentifier(
                    ItemTypeEnum.Member,
                    new CompoundKey(eddServiceParameter)),
                callContext);

            returnData = this.EddService.GetChildren(specifier)
                                        .Select((r) => new IdedValueItemReferenceIdentifier(
                                         r.EddServiceReferenceIdentifier.ResolvedItemType,
                                         r.EddServiceReferenceIdentifier.AttributeAccessKey,
                                         r.EddServiceReferenceIdentifier.AttributeAccessKey))
                                     .ToList();
        }
        catch (ObjectDisposedException)
        {
            // When the workspace is disposed, an empty list is returned instead of a partial one.
            returnData.Clear();
        }

        return returnData;
    }

    /// <summary>
    /// Determines whether the specified item is supported.
    /// </summary>
    /// <param name="type">The item.</param>
    /// <returns>Always false</returns>
    public bool IsReferenceSupported(IdedValueItemReferenceIdentifier type)
    {
        return false;
    }

    /// <summary>
    /// Determines whether the module is enabled.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this module is enabled; otherwise, <c>false</c>.
    /// </returns>
    bool IWriteHandler.IsReady
    {
        get { return base.IsEnabled; }
    }

    #endregion Methods
}

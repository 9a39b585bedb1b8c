/*
 * Builds HART device requests and interprets their replies for configuration access.
 * CreateWriteRequest, CreateReadRequest and CreateSendRequest each turn a value reference, a
 * command item id or an explicit command number into a ReferenceCommandRequest plus encoded bytes,
 * wrapped in a HartDeviceRequest. ParseResponseQuality and InterpretCommunicationResult map the
 * reply's response code to data qualities or a configuration status. For value references,
 * TryCreateRequest picks candidate commands, writes resolved index values into the call context,
 * skips unusable commands and encodes the first one that passes. Each call context's
 * DependencyRecorder is shared state: request ids and command start/end are recorded there, and
 * the circular dependency checker reads it before and during command selection.
 */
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
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using IFdiCallContext = Velledex.CCS.Fdi.Core.ICallContext;

/// <summary>
/// The workspace director, EDD service and logger go to the base class. The command handler stored
/// here does the byte-level encoding and decoding that every request and response path uses.
/// </summary>
public class HartCommandService :
    CommandServiceBase,
    IWriteHandler
{
    /// <summary>
    /// Supplies the command list builder for a system and reference; it is read only in the general
    /// branch of TryCreateRequest.
    /// </summary>
    private ICommandBuilderFactory mHartItemsParser;
    /// <summary>
    /// Encodes commands into request bytes through WriteHartCommand and decodes replies through
    /// TryParseHartResponse; all three request-building paths end with a WriteHartCommand call on
    /// it.
    /// </summary>
    private readonly IHartCommandHandler mCommandSelectorLocator;
    /// <summary>
    /// Provides MethodBuiltinCommPriority, which read and send requests pass in the HartRequestData
    /// position that CreateWriteRequest fills with scanLimit.
    /// </summary>
    private readonly IConfigurationSettings configurationSettings;
    /// <summary>
    /// Consulted once per request before the command work and again for each candidate command,
    /// both times against the call context's DependencyRecorder.
    /// </summary>
    private ICircularDependencyChecker mCircularDependencyChecker;

    private ICommandBuilderFactory HartItemsParser
    {
        get
        {
            return mHartItemsParser;
        }
        set
        {
            mHartItemsParser = value;
        }
    }

    private ICircularDependencyChecker CircularDependencyChecker
    {
        get
        {
            return mCircularDependencyChecker;
        }
        set
        {
            mCircularDependencyChecker = value;
        }
    }

    private Type mProtocol;
    /// <summary>
    /// Set once in the constructor to typeof(HartProtocol); the private setter keeps it fixed for
    /// outside callers.
    /// </summary>
    public Type ValueType
    {
        get { return mProtocol; }
        private set { mProtocol = value; }
    }

    #region Constructor

    /// <summary>
    /// Throws ArgumentNullException for the first missing one of parser, command handler or
    /// checker, in that order, before any field is assigned.
    /// </summary>
    public HartCommandService(
        ICommandBuilderFactory hartItemsParser,
        IWorkspaceDirector workspaceDirector,
        IEddService eddService,
        IHartCommandHandler commandSelectorLocator,
        ILogger logger,
        IConfigurationSettings configurationSettings,
        ICircularDependencyChecker circularDependencyChecker)
        : base(workspaceDirector, eddService, logger)
    {
        if (hartItemsParser == null)
            throw new ArgumentNullException("hartItemsParser");

        if (commandSelectorLocator == null)
            throw new ArgumentNullException("commandSelectorLocator");

        if (circularDependencyChecker == null)
            throw new ArgumentNullException("circularDependencyChecker");

        this.HartItemsParser = hartItemsParser;
        this.ValueType = typeof (HartProtocol);
        this.mCommandSelectorLocator = commandSelectorLocator;
        this.configurationSettings = configurationSettings;
        this.CircularDependencyChecker = circularDependencyChecker;
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Returns the built HartDeviceRequest, or null when the filter takes the call over in
    /// TryHandleCall or claims the value in TryWriteValue. The operation argument, not the method
    /// name, decides whether a read or write command is chosen.
    /// </summary>
    public IReferenceRequestSource CreateWriteRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, WriteValueInfo writeValueInfo, CallHandleContext callHandle, RequestOperation operation, ref IItemValueProvider requestFilter, AsyncResult<GetSourceValueResult> currentResult, uint scanLimit)
    {
        HartDeviceRequest result = null;
        if (systemId == null)
            throw new ArgumentNullException("systemId");

        if (referenceIdentifier == null)
            throw new ArgumentNullException("referenceIdentifier");

        // The request is created before any command is chosen so the filter can inspect it and so
        // the failure path can look up pending results by its Name; UpdateRequest fills in the
        // command and bytes later.
        result = new HartDeviceRequest(referenceIdentifier, null, null, operation, callHandle);

        // When the filter handles the call, no command is built and nothing is recorded in the
        // dependency recorder.
        if (requestFilter.TryHandleCall(referenceIdentifier, currentResult, result, callHandle))
            return null;

        IFdiCallContext fdiCallContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandle.CallHandle);

        try
        {
            // The last key element is compared here, while TryCreateRequest compares the first;
            // for a one-element reference both name the same item.
            uint deviceStatusId = referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId;

            // These status-style ids skip the request-level circular check. In TryCreateRequest
            // three of them are answered by the command with number 0, without consulting the
            // parser.
            if (deviceStatusId != ConfigConstants.mExtendedDeviceStatusId &&
                deviceStatusId != Constants.HartResponseCodeId &&
                deviceStatusId != Constants.HartDeviceStatusId &&
                deviceStatusId != Constants.BurstModeSelectId)
            {
                // Throws StatusException with CircularDependencyDetected when the recorder already
                // holds a loop, before any command is selected.
                CheckCircularDependency(referenceIdentifier.ToFullReferenceIdentifier(), callHandle, operation);
            }

            uint transactionNumber;
            byte[] requestData;
            // Either returns the chosen command with its encoded bytes or throws StatusException
            // with CommandNotFound; a throw lands in the catch below.
            ReferenceCommandRequest commandRequest = TryCreateRequest(systemId, referenceIdentifier.ToFullReferenceIdentifier(), operation, writeValueInfo, callHandle, out transactionNumber, out requestData);

            // The number produced by WriteHartCommand is narrowed to a byte for the device
            // request.
            HartRequestData hartRequestData = new HartRequestData((byte)transactionNumber, requestData, scanLimit, 0);
            result.UpdateRequest(commandRequest, hartRequestData);

            // The request id is recorded so later circular checks in the same call context see
            // this request.
            fdiCallContext.DependencyRecorder.RecordRequestId(commandRequest.GetRequestId());

            // When TryWriteValue returns true, null is returned even though the command was
            // already built and its id recorded.
            if (requestFilter.TryWriteValue(referenceIdentifier, result.Name))
                result = null;
        }
        catch (ObjectDisposedException)
        {
            // Disposal is rethrown before the general handler, so pending results are not
            // completed in that case.
            throw;
        }
        catch (Exception exception)
        {
            // Every other result waiting under the same request name is completed with the failing
            // exception; currentResult is skipped because the rethrow reports to this caller.
            foreach (ResultPair pendingRequest in requestFilter.LookupItem(result.Name).ResultPairs)
            {
                if (pendingRequest.Result != currentResult)
                    pendingRequest.Result.SetAsCompleted(null, exception, false);
            }
            throw;
        }

        return result;
    }

    /// <summary>
    /// Returns Good unless the reply carries a communication error; device error and warning codes
    /// are pushed into the qualities of individual response items instead. Example: a response code
    /// of 0x84 has bit 128 set, so responseCode stays 0 and every reference of the request gets
    /// DeviceCommunicationError.
    /// </summary>
    public DataQuality ParseResponseQuality(IReferenceRequestSource deviceRequest, ResponseBase responseBase, out List<ParsedResponseEntry> responseItems, out long responseCode)
    {
        HartDeviceRequest hartRequest;
        HartResponseData hartResponse;
        ReferenceCommandRequest commandRequest;
        CallHandleContext deserializationContext;
        CommandResponseCode commandResponseCode;
        DeviceResponseStatus deviceResponseStatus;
        DataQuality errorQuality;
        uint transactionNumber;
        bool parsed;

        if (deviceRequest == null)
            throw new ArgumentNullException("deviceRequest");

        if (responseBase == null)
            throw new ArgumentNullException("responseBase");

        // Set first so the communication-error return leaves it at 0.
        responseCode = 0;
        hartRequest = deviceRequest as HartDeviceRequest;

        if (hartRequest == null)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgumentType));

        hartResponse = responseBase as HartResponseData;

        if (hartResponse == null)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgumentType));

        // On a communication error the reply is not parsed; one item per reference of the request
        // carries the error quality and a null value.
        if (IsCommunicationError(hartResponse.HartResponseCode))
        {
            CommunicationStatus communicationStatus = new CommunicationStatus(hartResponse.HartResponseCode, hartRequest.CommandDefinition.Address);
            responseItems = new List<ParsedResponseEntry>();
            foreach (IdedValueItemReferenceIdentifier replyParameter in deviceRequest.GetReferences())
            {
                responseItems.Add(new DdValueItem(replyParameter, null, new DataQuality(QualityEnum.DeviceCommunicationError, communicationStatus, QualityEnum.Good)));
            }
            return new DataQuality(QualityEnum.DeviceCommunicationError, communicationStatus, QualityEnum.Good);
        }

        commandRequest = hartRequest.CommandDefinition;
        responseCode = hartResponse.HartResponseCode;
        deserializationContext = hartRequest.CallContext;
        // The reply is parsed before the response code is judged, so responseItems is filled for
        // every non-communication-error reply and the parsed flag can steer the quality chosen
        // below.
        parsed = mCommandSelectorLocator.TryParseHartResponse(commandRequest, hartResponse, WorkspaceDirector, deserializationContext, out transactionNumber, out responseItems);

        // A zero code returns Good and leaves item qualities as the parser set them.
        if (responseCode == 0)
            return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);

        // The response code definition is looked up by the request id and the command's
        // transaction number, with the code narrowed to a byte.
        commandResponseCode = RequestSearch.GetCommandResponseCodeByCommandItemId(deserializationContext, commandRequest.GetRequestId(),
            ((CommandRequest)commandRequest).GetTransaction().TransactionNumber, (byte)responseCode);

        // A code whose definition is typed Success is handled like code 0.
        if (commandResponseCode.Type == ResponseCodeType.Success)
            return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);

        deviceResponseStatus = new DeviceResponseStatus(commandResponseCode, commandRequest.GetRequestId());

        // DeviceWarning results only when parsing failed and the code is a data-entry or misc
        // warning. Any other combination gives DeviceError; for example, a parsed reply with a
        // MiscWarning code gives DeviceError.
        if (!parsed && (commandResponseCode.Type == ResponseCodeType.DataEntryWarning ||
                        commandResponseCode.Type == ResponseCodeType.MiscWarning))
        {
            errorQuality = new DataQuality(QualityEnum.DeviceWarning, deviceResponseStatus, QualityEnum.Good);
        }
        else
        {
            errorQuality = new DataQuality(QualityEnum.DeviceError, deviceResponseStatus, QualityEnum.Good);
        }

        // Only DdValueItem entries whose quality is already an error are replaced, keeping their
        // value and reference; other entries keep their quality.
        for (int itemIndex = 0; itemIndex < responseItems.Count; itemIndex++)
        {
            DdValueItem item = responseItems[itemIndex] as DdValueItem;
            if (item != null && item.Quality.IsError)
                responseItems[itemIndex] = new DdValueItem(item.ReferenceId, item.Value, errorQuality);
        }

        // The outcome is carried by the items, so the overall quality is Good here.
        return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
    }

    /// <summary>
    /// Builds a request straight from a command item id, using its transaction 0. The operation
    /// defaults to Read and the command number to 0 when the definition lacks the matching feature.
    /// </summary>
    public OperationRequest CreateReadRequest(CallHandleContext callHandle, uint itemId)
    {
        uint commandNumber;
        byte[] requestData;
        EddServiceCommandTransactionDefinition commandTransaction =
            RequestSearch.GetCommandTransactionDefinitionByItemId(
                callHandle, itemId, 0);
        RequestOperation operation = RequestOperation.Read;

        #region Figure out command number and transaction
        IFeature operationFeature = commandTransaction.GetFeature(FeatureType.CmdOperation);

        if (operationFeature.IsDefined)
            operation = (RequestOperation)operationFeature.Value;

        commandNumber = 0;
        IFeature commandNumberFeature = commandTransaction.GetFeature(FeatureType.CmdNumber);

        if (commandNumberFeature.IsDefined)
            commandNumber = Convert.ToUInt32(commandNumberFeature.Value);
        #endregion

        //<< In handling a method call, no value identifier is associated with this command (i.e., Status)
        ItemId commandItemId = new ItemId(itemId);
        // The command's symbol name becomes the request's name.
        string commandName = RequestSearch.GetSymbolNameFromItemId(commandItemId, callHandle);
        ReferenceCommandRequest commandRequest =
            new ReferenceCommandRequest(commandNumber, operation,
                commandTransaction.Transaction,
                commandName, itemId);

        IFdiCallContext callContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandle.CallHandle);
        // No write values are passed, and commandNumber is overwritten by the encoder's out value,
        // which then becomes the first HartRequestData argument.
        mCommandSelectorLocator.WriteHartCommand(commandRequest, WorkspaceDirector, null, callHandle, out commandNumber,
            out requestData);
        // The command item id serves as the request id recorded in the dependency recorder.
        callContext.DependencyRecorder.RecordRequestId(itemId);

        HartRequestData deviceRequest = new HartRequestData((byte)commandNumber, requestData, configurationSettings.MethodBuiltinCommPriority, 0);

        // The request has no value reference, only the command and its bytes.
        return new HartDeviceRequest(null, commandRequest, deviceRequest, operation, callHandle);
    }

    /// <summary>
    /// Accepts only HartSendRequestPayload; its command and transaction numbers are mapped to a
    /// command item id, and the request is then built like CreateReadRequest, including the same
    /// Read default.
    /// </summary>
    public OperationRequest CreateSendRequest(CallHandleContext callHandle, SendRequestPayload requestPayload)
    {
        byte[] requestData;
        if (!(requestPayload is HartSendRequestPayload))
            throw new ArgumentException("Invalid argument type: HartSendRequestPayload is required");

        HartSendRequestPayload hartSendPayload = (HartSendRequestPayload)requestPayload;

        uint commandNumber = hartSendPayload.CommandNumber;
        uint transactionNumber = hartSendPayload.TransactionNumber;

        // The item id is found from the command number and transaction; the definition is then
        // fetched for that same transaction rather than transaction 0.
        uint commandItemId = RequestSearch.GetCommandItemIdByCommandNumber(callHandle, commandNumber, transactionNumber);
        EddServiceCommandTransactionDefinition commandTransaction =
            RequestSearch.GetCommandTransactionDefinitionByItemId(callHandle, commandItemId, transactionNumber);
        RequestOperation operation = RequestOperation.Read;

        IFeature operationFeature = commandTransaction.GetFeature(FeatureType.CmdOperation);

        if (operationFeature.IsDefined)
            operation = (RequestOperation)operationFeature.Value;

        ItemId itemId = new ItemId(commandItemId);
        string commandName = RequestSearch.GetSymbolNameFromItemId(itemId, callHandle);
        ReferenceCommandRequest commandRequest =
            new ReferenceCommandRequest(commandNumber, operation,
                commandTransaction.Transaction,
                commandName, commandItemId);

        IFdiCallContext callContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandle.CallHandle);
        mCommandSelectorLocator.WriteHartCommand(commandRequest, WorkspaceDirector, null, callHandle, out commandNumber,
            out requestData);
        callContext.DependencyRecorder.RecordRequestId(commandNumber);

        HartRequestData deviceRequest = new HartRequestData((byte)commandNumber, requestData, configurationSettings.MethodBuiltinCommPriority, 0);

        return new HartDeviceRequest(null, commandRequest, deviceRequest, operation, callHandle);
    }

    /// <summary>
    /// Returns true with a payload for the configuration counter command number and transaction 0,
    /// the payload type CreateSendRequest accepts.
    /// </summary>
    public bool TryGetPayload(out SendRequestPayload requestPayload)
    {
        requestPayload = new HartSendRequestPayload(ConfigConstants.mCurrentConfigurationCounterCommandNumber, 0);
        return true;
    }

    /// <summary>
    /// Reorders rather than drops: values matching upload variables come first in upload-variable
    /// order, then the rest in their original order. Example: values A, B, C with upload variables
    /// C, A give C, A, B.
    /// </summary>
    public IEnumerable<WriteValueInfo> FilterWriteValues(IEnumerable<WriteValueInfo> writeValueInfo, CallHandleContext callContextHandle)
    {
        List<IdedValueItemReferenceIdentifier> uploadVariables;
        List<WriteValueInfo> remainingValues = writeValueInfo.ToList();
        List<WriteValueInfo> retValue = new List<WriteValueInfo>();
        // Empty input returns an empty list without touching the upload variables.
        if (!remainingValues.Any())
            return retValue;

        uploadVariables = new List<IdedValueItemReferenceIdentifier>();
        // Only the first value's IsLocal flag is checked; when it is local, the upload list stays
        // empty and the input order is kept.
        if (!remainingValues.First().IsLocal)
            uploadVariables = GetUploadVariables(callContextHandle).ToList();

        foreach (var upVar in uploadVariables)
        {
            foreach (WriteValueInfo wvi in remainingValues)
            {
                if (upVar.ValueAccessKeyEquals(wvi.ValueIdentifier))
                {
                    retValue.Add(wvi);
                    // Removing from the list inside its foreach is allowed only because the break
                    // below leaves the loop at once; without it the enumerator would throw on its
                    // next step.
                    remainingValues.Remove(wvi);
                    break;
                }
            }
        }

        retValue.AddRange(remainingValues);
        return retValue;
    }

    /// <summary>
    /// Returns a reference to the configuration counter variable when the item lookup finds it,
    /// otherwise null.
    /// </summary>
    public IdedValueItemReferenceIdentifier ResolveReference(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext callContextHandle)
    {
        var currentIndexResult =
            RequestSearch.GetItemById(
                new IdedNonValueItemReferenceIdentifier(ConfigConstants.mCurrentConfigurationCounter,
                    ItemTypeEnum.Variable), callContextHandle);

        if (currentIndexResult == null)
            return null;

        return new IdedValueItemReferenceIdentifier(ConfigConstants.mCurrentConfigurationCounter, ItemTypeEnum.Variable);
    }

    /// <summary>
    /// Returns true with a single configuration counter reference when that item exists; on false
    /// the out list is null.
    /// </summary>
    public bool TryGetPendingReferences(CallHandleContext callContext, List<IdedValueItemReferenceIdentifier> inBuiltInItemIds,
        out List<IdedValueItemReferenceIdentifier> outBuiltInItemIds)
    {
        // DoItemsExist gives one flag per id asked for; First reads the flag for the only id.
        if (RequestSearch.DoItemsExist(new List<ItemId>() {new ItemId(ConfigConstants.mCurrentConfigurationCounter)},
            callContext).First())
        {
            ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
            IdedValueItemReferenceIdentifier referenceIdentifier 
                = referenceIdentifierBuilder.CreateSimpleRid(ConfigConstants.mCurrentConfigurationCounter, ItemTypeEnum.Variable) as IdedValueItemReferenceIdentifier;

            outBuiltInItemIds = new List<IdedValueItemReferenceIdentifier>()
            {
                referenceIdentifier
            };
            
            return true;

        }
        outBuiltInItemIds = null;
        return false;
    }

    /// <summary>
    /// Checks the response type before the request type, each with InvalidArgumentType on mismatch.
    /// Communication errors give CommunicationError, non-success codes give DeviceResponseWarning
    /// or DeviceResponseError with a DeviceResponseStatus, and everything else gives a default
    /// status with a null response.
    /// </summary>
    public Velledex.CCS.Common.Status.Status InterpretCommunicationResult(IReferenceRequestSource deviceRequest, ResponseBase responseBase,
        out CommunicationResponse communicationResponse)
    {
        HartDeviceRequest hartRequest;
        ReferenceCommandRequest commandRequest;
        CallHandleContext deserializationContext;
        CommandResponseCode commandResponseCode;
        HartResponseData hartResponse;

        hartResponse = responseBase as HartResponseData;

        if (hartResponse == null)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgumentType));

        hartRequest = deviceRequest as HartDeviceRequest;

        if (hartRequest == null)
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgumentType));

        if (IsCommunicationError(hartResponse.HartResponseCode))
        {
            // The communication status keeps the raw response code and the command's address.
            communicationResponse = new CommunicationStatus(hartResponse.HartResponseCode, hartRequest.CommandDefinition.Address);
            return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CommunicationError);
        }

        commandRequest = hartRequest.CommandDefinition;
        deserializationContext = hartRequest.CallContext;

        // Code 0 skips the lookup and falls through to the default status.
        if (hartResponse.HartResponseCode != 0)
        {
            // The lookup here uses the transaction's CommandItemId, where ParseResponseQuality
            // uses the request id.
            commandResponseCode = RequestSearch.GetCommandResponseCodeByCommandItemId(
                deserializationContext, ((CommandRequest)commandRequest).GetTransaction().CommandItemId,
                ((CommandRequest)commandRequest).GetTransaction().TransactionNumber, hartResponse.HartResponseCode);

            if (commandResponseCode.Type != ResponseCodeType.Success)
            {
                // Description and help are translated into the call context's language before
                // being wrapped with the command item id.
                communicationResponse = new DeviceResponseStatus(
                    new CommandResponseCode(commandResponseCode.Value, commandResponseCode.Type,
                        RequestSearch.GetStringTranslation(commandResponseCode.Description,
                            deserializationContext.Context.LanguageName),
                        RequestSearch.GetStringTranslation(commandResponseCode.Help,
                            deserializationContext.Context.LanguageName)),
                    ((CommandRequest)commandRequest).GetTransaction().CommandItemId);

                // Only MiscWarning and DataEntryWarning count as warnings; every other non-success
                // type is an error.
                if (commandResponseCode.Type == ResponseCodeType.MiscWarning ||
                    commandResponseCode.Type == ResponseCodeType.DataEntryWarning)
                {
                    return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceResponseWarning);
                }

                return new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.DeviceResponseError);
            }
        }

        communicationResponse = null;
        return new ConfigurationStatus();
    }

    /// <summary>
    /// True only when the last element of the attribute access key is a Variable with the
    /// configuration counter id; any other item type returns false before the id is compared.
    /// </summary>
    public bool IsReferenceSupported(IdedValueItemReferenceIdentifier referenceIdentifier)
    {
        if (referenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemType != ItemTypeEnum.Variable)
            return false;

        return referenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId ==
               ConfigConstants.mCurrentConfigurationCounter;
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Refuses the request when the requests under way in the call already form a circular
    /// dependency.
    /// </summary>
    private void CheckCircularDependency(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext callHandle, RequestOperation operation)
    {
        // The check reads only the recorder; the reference and operation only go into the
        // exception message.
        IFdiCallContext callContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandle.CallHandle);
        if (CircularDependencyChecker.CheckForRequestRecordCircularDependency(callContext.DependencyRecorder))
            throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CircularDependencyDetected),
                string.Format("Circular dependency while building the {0} request for {1}.", operation, referenceIdentifier.ToFullString()));
    }

    /// <summary>
    /// Returns a nonzero index unchanged and returns 0 for a reference with no Array element.
    /// Otherwise it reads the index variable's IndexedItemId, finds the Array element with that id
    /// and returns the item id two elements later. Example: if the matching array sits at position
    /// 1, the result is the ItemId at position 3. When nothing matches, or on disposal, 0 is
    /// returned.
    /// </summary>
    private uint ResolveIndexValue(CallHandleContext callHandle, IdedValueItemReferenceIdentifier referenceIdentifier,
        IdedValueItemReferenceIdentifier indexReference, uint indexValue)
    {
        try
        {
            if (indexValue != 0)
                return indexValue;

            if (!referenceIdentifier.ValueAccessKey.KeyElements.Any(element => element.ItemType == ItemTypeEnum.Array))
                return indexValue;

            IEnumerable<AttributeSpecifier> attributeSpecifiers = new AttributeSpecifier[]
            {
                new AttributeSpecifier(AttributeNameEnum.IndexedItemId)
            };
            EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier(indexReference, attributeSpecifiers, callHandle);
            AttributeResult[] attributeResults = RequestSearch.GetAttributes(attributesSpecifier).ToArray();

            // Empty and unsuccessful attribute results throw StatusException, which
            // TryCreateRequest's per-command handler collects and logs.
            if (!attributeResults.Any())
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.EmptyResult),
                    string.Format("Empty result from getting indexed item id of index variable {0}.", indexReference));

            if (!attributeResults[0].Status.IsSuccessful)
                throw new StatusException(attributeResults[0].Status,
                    string.Format("Status from getting indexed item id of index variable {0}.", indexReference));

            uint indexedItemId = Convert.ToUInt32(attributeResults[0].Value);
            int position = 0;
            foreach (ReferenceIdentifierElement element in referenceIdentifier.ValueAccessKey.KeyElements)
            {
                if (element.ItemId == indexedItemId && element.ItemType == ItemTypeEnum.Array)
                    return referenceIdentifier.ValueAccessKey.KeyElements.ElementAt(position + 2).ItemId;

                position++;
            }
        }
        catch (ObjectDisposedException)
        {
            // Unlike the other methods here, disposal is absorbed and 0 is returned.
            indexValue = 0;
        }

        return indexValue;
    }

    /// <summary>
    /// Picks the candidate command list in one of three branches, then tries each candidate in
    /// order and returns the first that passes every check and encodes. When none succeeds, it logs
    /// and throws CommandNotFound carrying the statuses collected along the way. The out values are
    /// assigned only on the success path.
    /// </summary>
    private ReferenceCommandRequest TryCreateRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier,
        RequestOperation operation, WriteValueInfo writeValueInfo, CallHandleContext callHandle,
        out uint transactionNumber, out byte[] requestData)
    {
        IEnumerable<CommandListElement> commandList;
        List<Velledex.CCS.Common.Status.Status> statuses;

        if (systemId == null)
            throw new ArgumentNullException("systemId");

        if (referenceIdentifier == null)
            throw new ArgumentNullException("referenceIdentifier");

        IFdiCallContext fdiCallContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandle.CallHandle);
        // The first key element is compared with the status-style ids.
        uint deviceStatusId = referenceIdentifier.ValueAccessKey.KeyElements.First().ItemId;

        // These three ids use the command with number 0 and transaction 0, with no index entries.
        if (deviceStatusId == ConfigConstants.mExtendedDeviceStatusId ||
            deviceStatusId == Constants.HartResponseCodeId ||
            deviceStatusId == Constants.HartDeviceStatusId)
        {
            uint commandItemId = RequestSearch.GetCommandItemIdByCommandNumber(callHandle, 0, 0);
            commandList = new List<CommandListElement>()
            {
                new CommandListElement(commandItemId, 0, 0, 0, new List<CommandIndex>())
            };
        }
        else if (deviceStatusId == Constants.BurstModeSelectId && operation == RequestOperation.Write)
        {
            try
            {
                commandList = RequestSearch.GetCommandList(referenceIdentifier, operation, callHandle);
            }
            catch (StatusException statusException)
            {
                // NoCommandAvailable falls back to command 0; any other status is rethrown.
                if ((StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData == StatusCodes.ConfigurationStatusCode.NoCommandAvailable)
                {
                    uint commandItemId = RequestSearch.GetCommandItemIdByCommandNumber(callHandle, 0, 0);
                    commandList = new List<CommandListElement>()
                    {
                        new CommandListElement(commandItemId, 0, 0, 0, new List<CommandIndex>())
                    };
                }
                else
                {
                    throw;
                }
            }
        }
        else
        {
            // A null builder throws ParserNotFound before the command list is fetched.
            ICommandListBuilder writeRequest = HartItemsParser.GetCommandListBuilder(systemId, referenceIdentifier, operation);

            if (writeRequest == null)
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ParserNotFound));

            // Commands that would close a dependency loop are passed to the parser so that
            // BuildCommandList can avoid them.
            IEnumerable<CommandListElement> circularCommands =
                CircularDependencyChecker.GetCircularDependencyCausingCommands(fdiCallContext.DependencyRecorder);
            // The candidate list from RequestSearch is refined by the builder, which also receives
            // the loop-closing commands.
            commandList = RequestSearch.GetCommandList(referenceIdentifier, operation, callHandle);
            commandList = writeRequest.BuildCommandList(systemId, referenceIdentifier, operation, commandList, circularCommands);
        }

        statuses = new List<Velledex.CCS.Common.Status.Status>();

        foreach (CommandListElement commandListElement in commandList)
        {
            // Start and end are recorded around each candidate; the finally block records the end
            // whether the candidate returns, is skipped by continue or fails.
            fdiCallContext.DependencyRecorder.RecordCommandStart(commandListElement);
            try
            {
                foreach (CommandIndex commandIndex in commandListElement.CommandIndices)
                {
                    // Entries with IndexValue equal to uint.MaxValue are skipped, so their index
                    // variable is not set.
                    if (commandIndex.IndexValue == uint.MaxValue)
                        continue;

                    uint indexValue = ResolveIndexValue(callHandle, referenceIdentifier, commandIndex.IndexRefId, commandIndex.IndexValue);
                    // The resolved index is stored with only its low 15 bits: 0x8005 becomes 5,
                    // and 40000 (0x9C40) becomes 7232 (0x1C40). The values are stored before the
                    // transaction is read and encoded.
                    fdiCallContext.SetValue(commandIndex.IndexRefId, indexValue & 0x7FFF);
                }

                // With this command's start already recorded, a detected loop skips the command
                // instead of failing the request.
                if (CircularDependencyChecker.CheckForCommandRecordCircularDependency(fdiCallContext.DependencyRecorder))
                    continue;

                EddServiceCommandTransactionDefinition commandTransaction =
                    RequestSearch.GetCommandTransactionDefinitionByItemId(callHandle, commandListElement.CommandId,
                        commandListElement.TransactionNumber);
                bool isRequestItem = false;

                // For a read, a command that lists the variable among its request items is
                // skipped: it would send the variable. Only a command that returns the variable in
                // its reply is used to read it.
                if (operation == RequestOperation.Read)
                {
                    // Only ReferenceItem entries are compared, by value access key against the
                    // requested reference.
                    foreach (CommandDataItem requestItem in commandTransaction.Transaction.RequestItems)
                    {
                        ReferenceItem referenceItem = requestItem as ReferenceItem;
                        if (referenceItem != null &&
                            ((DdItemReferenceIdentifier)referenceItem.ReferenceIdentifier).ValueAccessKeyEquals(referenceIdentifier))
                        {
                            isRequestItem = true;
                            break;
                        }
                    }
                }

                if (isRequestItem)
                    continue;

                // Commands whose transaction does not contain the reference for this operation are
                // skipped.
                if (!commandTransaction.Transaction.IsContainingItem(new HartProtocol(1), referenceIdentifier, operation))
                    continue;

                uint commandNumber = Convert.ToUInt32(commandTransaction.GetFeature(FeatureType.CmdNumber).Value);
                string commandName = (string)commandTransaction.GetFeature(FeatureType.SymbolName).Value;
                // The command's own CmdOperation, not the requested operation, goes into the
                // request.
                RequestOperation commandOperation = (RequestOperation)commandTransaction.GetFeature(FeatureType.CmdOperation).Value;

                ReferenceCommandRequest commandRequest = new ReferenceCommandRequest(commandNumber, commandOperation,
                    commandTransaction.Transaction, commandName, commandListElement.CommandId);
                // The first command that gets this far and encodes without throwing wins; its
                // transaction number and bytes become the out values.
                mCommandSelectorLocator.WriteHartCommand(commandRequest, WorkspaceDirector, writeValueInfo, callHandle,
                    out transactionNumber, out requestData);
                return commandRequest;
            }
            catch (StatusException statusException)
            {
                // Non-null statuses are kept for the final CommandNotFound exception.
                if (statusException.Status != null)
                    statuses.Add(statusException.Status);

                TraceEventType severity = TraceEventType.Error;
                string message = "Exception while trying to get the Command Definition for the variable requested";

                // Severity drops to Information when the status, or one of its inner statuses, is
                // NoCommandAvailable or CommandNotFound; otherwise it stays Error. The loop then
                // moves on to the next candidate.
                if (statusException.Status is ConfigurationStatus)
                {
                    if (statusException.Status.StatusData is StatusCodes.ConfigurationStatusCode &&
                        ((StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData == StatusCodes.ConfigurationStatusCode.NoCommandAvailable ||
                         (StatusCodes.ConfigurationStatusCode)statusException.Status.StatusData == StatusCodes.ConfigurationStatusCode.CommandNotFound))
                    {
                        severity = TraceEventType.Information;
                    }
                    else
                    {
                        foreach (Velledex.CCS.Common.Status.Status innerStatus in statusException.Status.InnerStatuses)
                        {
                            if (innerStatus.StatusData is StatusCodes.ConfigurationStatusCode &&
                                ((StatusCodes.ConfigurationStatusCode)innerStatus.StatusData == StatusCodes.ConfigurationStatusCode.NoCommandAvailable ||
                                 (StatusCodes.ConfigurationStatusCode)innerStatus.StatusData == StatusCodes.ConfigurationStatusCode.CommandNotFound))
                            {
                                severity = TraceEventType.Information;
                                break;
                            }
                        }
                    }
                }

                LogEntry logEntry = new LogEntry(message,
                    new List<string>()
                    {
                        "General", "ConfigurationManager", "Configuration", systemId.ToString(),
                        referenceIdentifier.ToFullString()
                    },
                    new Dictionary<string, object>()
                    {
                        { "Exception", statusException },
                        { "IdedValueItemReferenceIdentifier", referenceIdentifier },
                        { "CommandListElement", commandListElement },
                        { "DependencyRecorder", fdiCallContext.DependencyRecorder }
                    },
                    severity);
                Logger.Log(logEntry);
            }
            catch (ObjectDisposedException)
            {
                // Disposal is rethrown; the finally block still records the command end.
                throw;
            }
            catch (Exception exception)
            {
                // Any other exception adds an UnexpectedException status, is logged as a warning
                // and lets the loop continue.
                statuses.Add(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.UnexpectedException));

                LogEntry logEntry = new LogEntry("Exception while trying to get the Command Definition for the variable requested",
                    new List<string>() { "General", "ConfigurationManager", "Configuration" },
                    new Dictionary<string, object>()
                    {
                        { "Exception", exception },
                        { "IdedValueItemReferenceIdentifier", referenceIdentifier },
                        { "CommandListElement", commandListElement },
                        { "DependencyRecorder", fdiCallContext.DependencyRecorder }
                    },
                    TraceEventType.Warning);
                Logger.Log(logEntry);
            }
            finally
            {
                fdiCallContext.DependencyRecorder.RecordCommandEnd(commandListElement);
            }
        }

        // Reached when every candidate was skipped or failed; if all were skipped by continue, the
        // thrown status carries an empty list.
        LogEntry notFoundEntry = new LogEntry("Unable to find a command for the variable requested",
            new List<string>()
            {
                "General", "ConfigurationManager", "Configuration", systemId.ToString(),
                referenceIdentifier.ToFullString()
            },
            new Dictionary<string, object>()
            {
                { "DependencyRecorder", fdiCallContext.DependencyRecorder }
            },
            TraceEventType.Information);
        Logger.Log(notFoundEntry);

        throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CommandNotFound, statuses));
    }

    /// <summary>
    /// Tests bit 128 of the code: 0x84 (132) gives true, 0x40 (64) and 0 give false, and 256 gives
    /// false because bit 128 is clear.
    /// </summary>
    private bool IsCommunicationError(int responseCode)
    {
        return (responseCode & 128) != 0;
    }

    /// <summary>
    /// Returns the Variable and Record members of the item named "upload_variables", with both keys
    /// taken from each member's attribute access key. The list is empty when the symbol is
    /// undefined, the item does not exist or the context is disposed.
    /// </summary>
    private IEnumerable<IdedValueItemReferenceIdentifier> GetUploadVariables(CallHandleContext callContextHandle)
    {
        EddChildrenSpecifier uploadSpecifier;
        List<IdedValueItemReferenceIdentifier> uploadVariables = new List<IdedValueItemReferenceIdentifier>();
        ItemId uploadVariablesItemId;
        List<ReferenceIdentifierElement> referenceIdentifierElements;

        try
        {
            uploadVariablesItemId = RequestSearch.GetItemIdFromSymbolName("upload_variables",
                callContextHandle);
            if (uploadVariablesItemId.IsDefined)
            {
                if (RequestSearch.DoItemsExist(new List<ItemId>() {uploadVariablesItemId}, callContextHandle).First())
                {
                    // A collection element followed by member 0 forms the reference whose children
                    // are the collection's members.
                    referenceIdentifierElements = new List<ReferenceIdentifierElement>()
                    {
                        new ReferenceIdentifierElement(ItemTypeEnum.Collection, uploadVariablesItemId.Id),
                        new ReferenceIdentifierElement(ItemTypeEnum.Member, 0)
                    };
                    uploadSpecifier =
                        new EddChildrenSpecifier(
                            new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Member,
                                new CompoundKey(referenceIdentifierElements)), callContextHandle);

                    uploadVariables =
                        RequestSearch.GetChildren(uploadSpecifier)
                            .Where(
                                serviceReference =>
                                    serviceReference.EddServiceReferenceIdentifier.ResolvedItemType ==
                                    ItemTypeEnum.Variable ||
                                    serviceReference.EddServiceReferenceIdentifier.ResolvedItemType ==
                                    ItemTypeEnum.Record)
                            .Select(
                                serviceReference =>
                                    new IdedValueItemReferenceIdentifier(
                                        serviceReference.EddServiceReferenceIdentifier.ResolvedItemType,
                                        serviceReference.EddServiceReferenceIdentifier.AttributeAccessKey,
                                        serviceReference.EddServiceReferenceIdentifier.AttributeAccessKey))
                            .ToList();
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // On disposal any result is discarded and an empty list is returned.
            uploadVariables.Clear();
        }

        return uploadVariables;
    }
    #endregion

    bool IWriteHandler.IsReady
    {
        // Each read calls KeepAlive, so readiness is evaluated fresh every time.
        get { return this.KeepAlive(); }
    }
}

/*
 * Turns configuration reads and writes of Foundation Fieldbus block items into device requests,
 * then turns the device replies back into value entries with a data quality. A request first
 * resolves its reference identifier to a parameter description through ConvertToFFParameter, which
 * may widen the target to the whole record, array or view list. It then builds a single read, a
 * multi-parameter read or a write, and wraps it in a RequestOperationHandler. ParseResponseQuality
 * later unwraps that handler to parse the reply against the same description. Per-block view-list
 * offsets and a map from member identifiers to their list are filled lazily and shared under one
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using ConfigurationStatusCode = Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode;

public class FfCommunicationHandler : FfCommunicatorBase, IWriteHandler
{
    #region Member Variables

    /// <summary>
    /// Per-block cache of view lists: the outer key is the block index from GetBlockIndex, and the
    /// inner map gives each list's ItemReference with its offset and count. ResolveWholeParameter
    /// fills a block's entry once, and nothing in this class removes entries.
    /// </summary>
    private readonly Dictionary<ushort, Dictionary<IdedNonValueItemReferenceIdentifier, ItemReference>> mItemReferenceCache;
    /// <summary>
    /// Maps each view-list member identifier to the list that contains it, so that a read of a
    /// member can be widened to the whole list. When a member appears in several lists, the first
    /// list added keeps the entry.
    /// </summary>
    private readonly Dictionary<IdedItemReferenceIdentifier, IdedNonValueItemReferenceIdentifier> mCompoundKeyToParameterRfId;

    /// <summary>
    /// Guards both caches above; every read and write of them happens inside a lock on this object.
    /// </summary>
    private readonly object mSyncLock;
    private readonly IConfigurationSettings mConfigurationSettings;
    private readonly Type mProtocolType;
    private readonly IWriteProtocolCodec mFFItemsParser;
    /// <summary>
    /// Exposes the FieldbusProtocol type chosen in the constructor as this handler's value type.
    /// </summary>
    public Type ValueType => mProtocolType;
    public IWriteProtocolCodec FfItemsParser => mFFItemsParser;
    #endregion

    #region Constructors

    /// <summary>
    /// Only ffItemsParser is null-checked; the other arguments are passed through or stored as they
    /// are.
    /// </summary>
    public FfCommunicationHandler(IWorkspaceDirector workspaceDirector, IEddService eddService, IWriteProtocolCodec ffItemsParser, ILogger ccsLogger, IConfigurationSettings configurationSettings) : base(workspaceDirector, eddService, ccsLogger)
    {
        if (ffItemsParser == null)
        {
            throw new ArgumentNullException(nameof(ffItemsParser));
        }

        this.mSyncLock = new object();
        this.mFFItemsParser = ffItemsParser;
        this.mConfigurationSettings = configurationSettings;
        this.mProtocolType = typeof(FieldbusProtocol);
        // Readiness reported through IWriteHandler.IsReady comes from this flag, so the handler
        // starts out not ready.
        base.SetInDbmount(false);
        this.mItemReferenceCache = new Dictionary<ushort, Dictionary<IdedNonValueItemReferenceIdentifier, ItemReference>>();
        this.mCompoundKeyToParameterRfId = new Dictionary<IdedItemReferenceIdentifier, IdedNonValueItemReferenceIdentifier>();
    }

    #endregion

    #region IFfCommunicator Methods

    /// <summary>
    /// Builds the device request for one value reference. It returns null when requestState takes
    /// the call over through TryHandleCall, and otherwise returns the new RequestOperationHandler
    /// for the caller to send. Operations other than Read and Write throw InvalidMethodArguments.
    /// </summary>
    public AsyncRefIdPair CreateWriteRequest(SystemId systemId, IdedValueItemReferenceIdentifier id, WriteValueInfo valueInfo, CallHandleContext callHandleContext,
                                         RequestOperation requestOperation, ref IItemValueProvider requestState, AsyncResult<GetSourceValueResult> asyncResultSourceValue, uint rPWriteTimeout)
    {
        FfParamRequest request = null;

        LogInformation(id, callHandleContext, requestOperation);
        // Only a Read with singleObject false is widened to the whole parameter; writes keep the
        // exact target.
        ItemIdentifierBase paramInfo = ConvertToFFParameter(callHandleContext, (IdedItemReferenceIdentifier)id.ToFullReferenceIdentifier(), requestOperation, false);
        uint index = 0;

        // The parameter index is non-zero only for an array or record element resolved to a
        // SingleValueItem; every other request addresses index 0 of its sequence.
        SingleValueItem singleValueItem = paramInfo as SingleValueItem;
        if (singleValueItem != null)
        {
            index = singleValueItem.Identifier;
        }

        if (requestOperation == RequestOperation.Read)
        {
            // For reads the returned bytes are discarded; the call is kept for whatever the codec
            // prepares on paramInfo or the context.
            FfItemsParser.BuildWriteData(paramInfo, requestOperation, WorkspaceDirector, null, callHandleContext);
            CollectionItem collectionItem = paramInfo as CollectionItem;
            if (collectionItem == null)
            {
                request = new FfReadParamRequest(paramInfo.Sequence, index, mConfigurationSettings.DefaultParameterReadPriority, 0u);
            }
            else
            {
                List<FfReadParamRequest> paramReadRequests = new List<FfReadParamRequest>();
                // One single read per step, starting at the collection's Sequence and bounded by
                // the same value; with Sequence 3 this yields reads at 3, 4 and 5, grouped into
                // one multi-parameter request.
                for (uint elementIndex = 0; elementIndex < collectionItem.Sequence; elementIndex++)
                {
                    paramReadRequests.Add(new FfReadParamRequest(((ItemIdentifierBase)collectionItem).Sequence + elementIndex, 0u, mConfigurationSettings.DefaultParameterReadPriority, 0u));
                }
                request = new FfReadMultiParamsRequest(paramReadRequests, mConfigurationSettings.DefaultParameterReadPriority, 0u);
            }
        }
        else if (requestOperation == RequestOperation.Write)
        {
            // The write payload is encoded from valueInfo; ParseResponseQuality later re-parses
            // these same bytes as the written value.
            byte[] data = FfItemsParser.BuildWriteData(paramInfo, requestOperation, WorkspaceDirector, valueInfo, callHandleContext);
            request = new FfWriteParamRequest(paramInfo.Sequence, index,
                                              data, mConfigurationSettings.DefaultParameterWritePriority, 0u);
        }
        else
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidMethodArguments));
        }

        // The handler carries paramInfo and the operation, because ParseResponseQuality needs both
        // to decode the reply.
        RequestOperationHandler requestHandler = new RequestOperationHandler(paramInfo, request, requestOperation, callHandleContext);
        if (requestState.TryHandleCall(id, asyncResultSourceValue, requestHandler, callHandleContext))
        {
            return null;
        }
        return requestHandler;
    }

    /// <summary>
    /// Never reports pending references: the output list is null and the result is false.
    /// </summary>
    public bool TryGetPendingReferences(CallHandleContext callHandleContext, List<IdedValueItemReferenceIdentifier> linkItemsList, out List<IdedValueItemReferenceIdentifier> outputList)
    {
        outputList = null;
        return false;
    }

    /// <summary>
    /// Maps a single device reply to a status. A non-zero ErrorClass yields DeviceResponseError
    /// together with a FieldbusCommunicationStatus holding AddCode, ErrorClass and ErrorCode.
    /// Otherwise it returns a default ConfigurationStatus with no communication response. Any reply
    /// that is not FfResponseData throws DeviceProtocolCommunicationError.
    /// </summary>
    public Status InterpretCommunicationResult(AsyncRefIdPair deviceRequest, ResponseBase responseBase, out CommunicationResponse communicationResponse)
    {
        FfResponseData response = responseBase as FfResponseData;
        if (response == null)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.DeviceProtocolCommunicationError));
        }

        if (response.ErrorClass != 0)
        {
            communicationResponse = new FieldbusCommunicationStatus(response.AddCode, response.ErrorClass, response.ErrorCode);
            return new ConfigurationStatus(ConfigurationStatusCode.DeviceResponseError);
        }

        communicationResponse = null;
        return new ConfigurationStatus();
    }

    /// <summary>
    /// Decodes a reply into value entries and an overall quality. It only works for requests made
    /// by this class, because it needs the RequestOperationHandler to recover the parameter
    /// description and operation. updateTime is always 0 here.
    /// </summary>
    public DataQuality ParseResponseQuality(AsyncRefIdPair deviceRequest, ResponseBase responseBase, out List<ParsedResponseEntry> outSourceValues, out long updateTime)
    {
        if (deviceRequest == null) throw new ArgumentNullException(nameof(deviceRequest));

        if (responseBase == null)
        {
            throw new ArgumentNullException(nameof(responseBase));
        }

        updateTime = 0;

        RequestOperationHandler ffCallHandle = deviceRequest as RequestOperationHandler;
        if (ffCallHandle == null)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.DeviceProtocolCommunicationError));
        }

        ItemIdentifierBase paramInfo = ffCallHandle.GetRequestDefinition();
        RequestOperation requestOperation = ffCallHandle.GetOperation();
        CallHandleContext fdiOperation = ffCallHandle.CallContext;
        // Starts empty so that the multi-response branch can append each part's bytes in turn.
        byte[] responseData = new byte[0];

        if (!(responseBase is FfMultiResponsesData))
        {
            FfResponseData response = responseBase as FfResponseData;
            if (response == null)
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.DeviceProtocolCommunicationError));
            }

            // A non-zero ErrorClass means the device rejected the request. Every reply item gets
            // the same StatusError quality carrying the device's error codes.
            if (response.ErrorClass != 0)
            {
                FieldbusCommunicationStatus valueQualityStatus = new FieldbusCommunicationStatus(response.AddCode, response.ErrorClass, response.ErrorCode);

                outSourceValues = deviceRequest.GetReferences()
                                               .Select(x => new DdValueItem(x, null, new DataQuality(QualityEnum.StatusError, valueQualityStatus, QualityEnum.Good)))
                                               .Cast<ParsedResponseEntry>()
                                               .ToList();

                return new DataQuality(QualityEnum.StatusError, valueQualityStatus, QualityEnum.Good);
            }

            responseData = response.ResponseData;

            // For a write, the device only acknowledges, so the parser is given the bytes that
            // were sent; the resulting entries then reflect the value written.
            if (requestOperation == RequestOperation.Write)
            {
                responseData = ffCallHandle.Request.RequestData;
            }

            outSourceValues = FfItemsParser.ParseWriteResponse(paramInfo, requestOperation, responseData, WorkspaceDirector, fdiOperation);
            return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
        }

        // Reached only for multi-parameter reads, which CreateWriteRequest and CreateSendRequest
        // build for CollectionItem targets.
        FfMultiResponsesData multipleResponsesData = (FfMultiResponsesData)responseBase;

        // Any failed transport status fails the whole multi-read with DeviceCommunicationError, and no
        // values are produced.
        foreach (Status status in multipleResponsesData.Statuses)
        {
            if (!status.IsSuccessful)
            {
                outSourceValues = null;
                return new DataQuality(QualityEnum.DeviceCommunicationError, status, QualityEnum.Good);
            }
        }

        // If one device error occurs in any part, every reply item is marked StatusError with that error.
        // Otherwise the parts are joined in response order, and the parser expects that order to
        // match the index order of the requests.
        foreach (FfResponseData response in multipleResponsesData.Responses)
        {
            if (response.ErrorClass != 0)
            {
                FieldbusCommunicationStatus valueQualityStatus = new FieldbusCommunicationStatus(response.AddCode, response.ErrorClass, response.ErrorCode);

                outSourceValues = deviceRequest.GetReferences()
                                               .Select(x => new DdValueItem(x, null, new DataQuality(QualityEnum.StatusError, valueQualityStatus, QualityEnum.Good)))
                                               .Cast<ParsedResponseEntry>()
                                               .ToList();

                return new DataQuality(QualityEnum.StatusError, valueQualityStatus, QualityEnum.Good);
            }
            else
            {
                // Example: parts of 4 and 2 bytes become one 6-byte buffer, with the first part's
                // bytes first.
                responseData = responseData.Concat(response.ResponseData).ToArray();
            }
        }

        outSourceValues = FfItemsParser.ParseWriteResponse(paramInfo, requestOperation, responseData, WorkspaceDirector, fdiOperation);
        return new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
    }

    /// <summary>
    /// Command-number reads are not available for this protocol, so every call throws
    /// InvalidOperationException.
    /// </summary>
    public OperationRequest CreateReadRequest(CallHandleContext fdiOperation, uint commandNumber)
    {
        throw new InvalidOperationException("FF does not support commands");
    }

    /// <summary>
    /// Same request building as CreateWriteRequest, but it is driven by an FfSendRequestPayload,
    /// honours the payload's SingleObject flag and returns the handler directly. A write to a local
    /// variable is answered from the workspace without any device request.
    /// </summary>
    public OperationRequest CreateSendRequest(CallHandleContext callHandleContext, SendRequestPayload sendRequestPayload)
    {
        FfParamRequest ffRequest = null;

        if (!(sendRequestPayload is FfSendRequestPayload))
        {
            throw new ArgumentException("Invalid argument type: FfSendRequestPayload is required");
        }

        FfSendRequestPayload payLoad = (FfSendRequestPayload)sendRequestPayload;
        IdedItemReferenceIdentifier referenceIdentifier = payLoad.ReferenceIdentifier;
        RequestOperation requestOperation = payLoad.RequestOperation;

        OperationRequest localValueResult;
        // Must come before ConvertToFFParameter: a local variable has no device parameter to
        // resolve.
        if (TryGetLocalVariableValue(callHandleContext, payLoad, out localValueResult))
        {
            return localValueResult;
        }

        LogInformation(referenceIdentifier, callHandleContext, requestOperation);
        ItemIdentifierBase paramInfo = ConvertToFFParameter(callHandleContext, referenceIdentifier, requestOperation, payLoad.SingleObject);
        uint index = 0;

        SingleValueItem singleValueItem = paramInfo as SingleValueItem;
        if (singleValueItem != null)
        {
            index = singleValueItem.Identifier;
        }

        if (requestOperation == RequestOperation.Read)
        {
            FfItemsParser.BuildWriteData(paramInfo, requestOperation, WorkspaceDirector, null, callHandleContext);
            CollectionItem collectionItem = paramInfo as CollectionItem;
            if (collectionItem == null)
            {
                ffRequest = new FfReadParamRequest(paramInfo.Sequence, index, mConfigurationSettings.DefaultParameterReadPriority, 0u);
            }
            else
            {
                List<FfReadParamRequest> paramReadRequests = new List<FfReadParamRequest>();
                for (uint elementIndex = 0; elementIndex < collectionItem.Sequence; elementIndex++)
                {
                    paramReadRequests.Add(new FfReadParamRequest(((ItemIdentifierBase)collectionItem).Sequence + elementIndex, 0u, mConfigurationSettings.DefaultParameterReadPriority, 0u));
                }
                ffRequest = new FfReadMultiParamsRequest(paramReadRequests, mConfigurationSettings.DefaultParameterReadPriority, 0u);
            }
        }
        else if (requestOperation == RequestOperation.Write)
        {
            // Here the write payload is built without a WriteValueInfo, so the codec gets null for
            // the value.
            byte[] data = FfItemsParser.BuildWriteData(paramInfo, requestOperation, WorkspaceDirector, null, callHandleContext);
            ffRequest = new FfWriteParamRequest(paramInfo.Sequence, index,
                                                data, mConfigurationSettings.DefaultParameterWritePriority, 0u);
        }
        else
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidMethodArguments));
        }

        return new RequestOperationHandler(paramInfo, ffRequest, requestOperation, callHandleContext);
    }

    /// <summary>
    /// Handles a Write whose target resolves to a Variable that EddBlock reports as local. It reads
    /// the variable's current unscaled value from the workspace and returns it as a ValueRequest
    /// with its data, quality and source timestamp. Reads and non-local targets return false with a
    /// null request.
    /// </summary>
    private bool TryGetLocalVariableValue(CallHandleContext callHandleContext, FfSendRequestPayload sendRequestPayload, out OperationRequest deviceRequest)
    {
        deviceRequest = null;

        if (sendRequestPayload.RequestOperation == RequestOperation.Write)
        {
            if (((DdItemReferenceIdentifier)sendRequestPayload.ReferenceIdentifier).ResolvedItemType == ItemTypeEnum.Variable
                && EddBlock.IsVariableLocal((IdedValueItemReferenceIdentifier)sendRequestPayload.ReferenceIdentifier, callHandleContext))
            {
                ICallContext callContext = WorkspaceDirector.CallContextManager.GetCallContext(callHandleContext.CallHandle);
                GetValueSpecifier valueSpecifier = new GetValueSpecifier((DdItemReferenceIdentifier)sendRequestPayload.ReferenceIdentifier, callContext.Workspace.WorkspaceHandle, callHandleContext.Context);
                // The callback is empty and EndGetUnscaledValue is called at once, so the value is
                // fetched synchronously on the calling thread.
                IAsyncResult asyncResult = WorkspaceDirector.BeginGetUnscaledValue(valueSpecifier, callHandleContext, result => { }, null);
                Value value = WorkspaceDirector.EndGetUnscaledValue(asyncResult);
                SourceValue sourceValue = new SourceValue(value.Data, value.Quality, value.Timestamp.SourceTimestamp);
                deviceRequest = new ValueRequest(RequestOperation.Write, callHandleContext, (IdedValueItemReferenceIdentifier)sendRequestPayload.ReferenceIdentifier, sourceValue);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// There is never a pending payload; the output is always null and the result false.
    /// </summary>
    public bool TryGetPayload(out SendRequestPayload commandObject)
    {
        commandObject = null;
        return false;
    }

    /// <summary>
    /// Write values pass through unchanged; this protocol applies no filtering.
    /// </summary>
    public IEnumerable<WriteValueInfo> FilterWriteValues(IEnumerable<WriteValueInfo> rawValueInfo, CallHandleContext callHandleContext)
    {
        return rawValueInfo;
    }

    /// <summary>
    /// Keeps the first two key elements (element 1 is the block, as GetBlockIndex requires) and
    /// appends the Variable with ConfigConstants.ItemId_Attr_Generalenum_member. It returns that
    /// reference if EddBlock finds the item, or null otherwise. GetRange throws if the key has
    /// fewer than two elements.
    /// </summary>
    public IdedValueItemReferenceIdentifier ResolveReference(IdedValueItemReferenceIdentifier id, CallHandleContext callHandleContext)
    {
        List<ReferenceIdentifierElement> keyElements = id.ValueAccessKey.KeyElements.ToList().GetRange(0, 2);
        keyElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Variable, ConfigConstants.ItemId_Attr_Generalenum_member));
        IdedValueItemReferenceIdentifier appended = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, new CompoundKey(keyElements), new CompoundKey(keyElements));
        if (EddBlock.GetItemById(appended, callHandleContext) != null)
        {
            return appended;
        }
        return null;
    }

    #endregion

    #region Support

    /// <summary>
    /// Looks up a cached view-list reference by block index and then by identifier; returns null if
    /// either the block or the list is absent.
    /// </summary>
    private ItemReference GetCachedItemReference(IdedNonValueItemReferenceIdentifier id)
    {
        lock (mSyncLock)
        {
            Dictionary<IdedNonValueItemReferenceIdentifier, ItemReference> references;
            ItemReference ret;
            if (mItemReferenceCache.TryGetValue(GetBlockIndex(id), out references) && references.TryGetValue(id, out ret))
            {
                return ret;
            }
        }
        return null;
    }

    /// <summary>
    /// Maps a reference to the identifier that should actually be read. References ending in the
    /// Generalenum member return unchanged. Otherwise the block's view-list cache is filled on
    /// first use, the reference is turned into its whole-parameter form where the builder allows,
    /// and a view-list member is replaced by its list.
    /// </summary>
    private IdedItemReferenceIdentifier ResolveWholeParameter(CallHandleContext callHandleContext, IdedItemReferenceIdentifier id)
    {
        if (id.AttributeAccessKey.KeyElements.Last().ItemId == ConfigConstants.ItemId_Attr_Generalenum_member)
        {
            return id;
        }

        ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
        ushort blockIndex = GetBlockIndex(id);
        // Fetched outside the lock on every call, even when the block is already cached, since the
        // offsets below need it only on the first fill.
        CharacteristicsRecord characteristics = EddBlock.GetCharacteristics(blockIndex, callHandleContext);

        lock (mSyncLock)
        {
            Dictionary<IdedNonValueItemReferenceIdentifier, ItemReference> references;
            // The fill happens under the same lock as the lookup, so two threads cannot both add
            // the same block's entry.
            if (!mItemReferenceCache.TryGetValue(blockIndex, out references))
            {
                IEnumerable<EddServiceReference> variableListSet = EddBlock.GetVariableListSet(id, callHandleContext);
                references = new Dictionary<IdedNonValueItemReferenceIdentifier, ItemReference>();
                int listNumber = 0;

                foreach (EddServiceReference variableList in variableListSet)
                {
                    listNumber++;
                    byte count = 1;
                    // Default placement: list n sits at ViewIndex + n - 1 and covers one
                    // parameter. Lists 3 and 4 override this below.
                    ushort offset = (ushort)(listNumber - 1 + characteristics.ViewIndex);

                    // Example with ViewIndex 100, NumOfView3 2, NumOfView4 3: lists 1 and 2 sit at
                    // 100 and 101, list 3 at 102 with count 2, and list 4 at 104 with count 3.
                    // Lists beyond 4 fall back to 100 + n - 1.
                    if (listNumber == 4)
                    {
                        offset = (ushort)(2 + characteristics.ViewIndex + characteristics.NumOfView3);
                        count = characteristics.NumOfView4;
                    }
                    else if (listNumber == 3)
                    {
                        // With no view-3 entries, list 3 takes the view-4 count instead, still
                        // starting at ViewIndex + 2.
                        if (characteristics.NumOfView3 != 0)
                        {
                            offset = (ushort)(2 + characteristics.ViewIndex);
                            count = characteristics.NumOfView3;
                        }
                        else
                        {
                            offset = (ushort)(2 + characteristics.ViewIndex);
                            count = characteristics.NumOfView4;
                        }
                    }

                    IdedNonValueItemReferenceIdentifier listId = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier(id, variableList.EddServiceReferenceIdentifier.ResolvedItemType, variableList.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId);
                    IEnumerable<EddServiceReference> listMembers = EddBlock.GetVariableListById(listId, callHandleContext);
                    // Dictionary.Add throws if the variable list set yields the same list
                    // identifier twice for a block.
                    references.Add(listId, new ItemReference(listId, offset, count));

                    foreach (EddServiceReference member in listMembers)
                    {
                        ItemTypeEnum memberType = member.EddServiceReferenceIdentifier.ResolvedItemType;
                        if (memberType == ItemTypeEnum.Variable)
                        {
                            // Variables are keyed by value identifiers and other member kinds by
                            // non-value identifiers, so lookups must use the matching identifier
                            // kind to find the list.
                            IdedValueItemReferenceIdentifier memberId = referenceIdentifierBuilder.CreateValueAppendedReferenceIdentifier((DdItemReferenceIdentifier)id, memberType, member.EddServiceReferenceIdentifier.AttributeAccessKey);
                            if (!mCompoundKeyToParameterRfId.ContainsKey(memberId))
                            {
                                mCompoundKeyToParameterRfId.Add(memberId, listId);
                            }
                        }
                        else
                        {
                            IdedNonValueItemReferenceIdentifier memberId = referenceIdentifierBuilder.CreateNonValueAppendedReferenceIdentifier(id, memberType, member.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId);
                            if (!mCompoundKeyToParameterRfId.ContainsKey(memberId))
                            {
                                mCompoundKeyToParameterRfId.Add(memberId, listId);
                            }
                        }
                    }
                }

                // Added only after all lists are processed, so an exception while filling leaves
                // the block uncached and the next call retries; member mappings already added stay
                // in place.
                mItemReferenceCache.Add(blockIndex, references);
            }

            IdedItemReferenceIdentifier wholeParameterRfid = null;
            // When the builder cannot make a whole-parameter form, the original reference is used
            // for the list lookup and as the result.
            if (!referenceIdentifierBuilder.TryMakeWholeParameterRfId(id, out wholeParameterRfid))
            {
                wholeParameterRfid = id;
            }

            IdedNonValueItemReferenceIdentifier parameterRfid;
            if (mCompoundKeyToParameterRfId.TryGetValue(wholeParameterRfid, out parameterRfid))
            {
                return parameterRfid;
            }
            return wholeParameterRfid;
        }
    }

    /// <summary>
    /// Reads the block index from key element 1, taken from the value key for value identifiers and
    /// from the attribute key otherwise. It throws AssertionHasFailed if that element is not a
    /// Block. Convert.ToUInt16 throws OverflowException for an ItemId above 65535.
    /// </summary>
    private ushort GetBlockIndex(IdedItemReferenceIdentifier id)
    {
        List<ReferenceIdentifierElement> elements;
        if (id is IdedValueItemReferenceIdentifier)
        {
            elements = ((IdedValueItemReferenceIdentifier)id).ValueAccessKey.KeyElements.ToList();
        }
        else
        {
            elements = id.AttributeAccessKey.KeyElements.ToList();
        }

        if (elements.ElementAt(1).ItemType != ItemTypeEnum.Block)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.AssertionHasFailed));
        }
        return Convert.ToUInt16(elements.ElementAt(1).ItemId);
    }

    /// <summary>
    /// Chooses the parameter description that a request will address. Reads that are not
    /// single-object are first widened through ResolveWholeParameter, which is how a VariableList
    /// target reaches CreateItem. For a Variable the choice depends on whether it is a record or
    /// array element, on singleObject and, for writes, on whether the container is writable.
    /// Record, ValueArray and VariableList targets are described whole, and any other final item
    /// type throws AssertionHasFailed.
    /// </summary>
    private ItemIdentifierBase ConvertToFFParameter(CallHandleContext callHandleContext, IdedItemReferenceIdentifier referenceIdentifier, RequestOperation requestOperation, bool singleObject)
    {
        IdedItemReferenceIdentifier id = referenceIdentifier;
        if (requestOperation == RequestOperation.Read && !singleObject)
        {
            id = ResolveWholeParameter(callHandleContext, referenceIdentifier);
        }

        List<ReferenceIdentifierElement> elements;
        if (id is IdedValueItemReferenceIdentifier)
        {
            elements = ((IdedValueItemReferenceIdentifier)id).ValueAccessKey.KeyElements.ToList();
        }
        else
        {
            elements = id.AttributeAccessKey.KeyElements.ToList();
        }

        // Same block check as GetBlockIndex, repeated on the already-copied element list.
        if (elements.ElementAt(1).ItemType != ItemTypeEnum.Block)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.AssertionHasFailed));
        }

        ushort blockIndex = GetBlockIndex(id);
        ItemTypeEnum lastItemType = elements.Last().ItemType;

        if (lastItemType == ItemTypeEnum.Variable)
        {
            if (singleObject)
            {
                if (IsArrayOrRecordElement(elements))
                {
                    return CreateParamInfoForArrayTypeParameters(callHandleContext, blockIndex, elements);
                }
                return CreateItem(callHandleContext, blockIndex, elements);
            }

            if (!IsArrayOrRecordElement(elements))
            {
                return CreateItem(callHandleContext, blockIndex, elements);
            }

            List<ReferenceIdentifierElement> parentElements = GetParentElements(elements);
            // Reads of an element fetch the whole containing array or record. A write does the
            // same only if the container allows writing as a whole; otherwise only the single
            // element is written.
            if (requestOperation != RequestOperation.Write || IsWritableArrayOrRecord(callHandleContext, parentElements))
            {
                return CreateItem(callHandleContext, blockIndex, parentElements);
            }
            return CreateParamInfoForArrayTypeParameters(callHandleContext, blockIndex, elements);
        }

        if (lastItemType == ItemTypeEnum.Record || lastItemType == ItemTypeEnum.ValueArray || lastItemType == ItemTypeEnum.VariableList)
        {
            return CreateItem(callHandleContext, blockIndex, elements);
        }

        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.AssertionHasFailed));
    }

    /// <summary>
    /// A reference is taken to be an element when it has more than four key elements and the fourth
    /// from the end is a Record or ValueArray. For a six-element key that is element 2, which
    /// GetParentElements then keeps as the last parent element.
    /// </summary>
    private bool IsArrayOrRecordElement(List<ReferenceIdentifierElement> elements)
    {
        bool result = false;
        int count = elements.Count;

        if (count > 4 && elements.ElementAt(count - 4).ItemType == ItemTypeEnum.Record)
        {
            result = true;
        }
        if (count > 4 && elements.ElementAt(count - 4).ItemType == ItemTypeEnum.ValueArray)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Drops the last three key elements, which leaves the container that IsArrayOrRecordElement
    /// tested. Keys of three elements or fewer are copied whole.
    /// </summary>
    private List<ReferenceIdentifierElement> GetParentElements(List<ReferenceIdentifierElement> elements)
    {
        List<ReferenceIdentifierElement> parentElements = new List<ReferenceIdentifierElement>();
        int count = elements.Count;

        if (count > 3)
        {
            for (int i = 0; i < count - 3; i++)
            {
                parentElements.Add(elements.ElementAt(i));
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                parentElements.Add(elements.ElementAt(i));
            }
        }
        return parentElements;
    }

    /// <summary>
    /// A ValueArray is writable unless its Handling attribute is read successfully, is non-null and
    /// lacks the Write flag. A Record is writable unless any member's Handling lacks Write, and the
    /// check stops at the first such member. Other item types report false. A failed attribute read
    /// counts as writable, while First throws if no Handling result is returned at all.
    /// </summary>
    private bool IsWritableArrayOrRecord(CallHandleContext callHandleContext, List<ReferenceIdentifierElement> elements)
    {
        bool isWritable = false;

        if (elements.Last().ItemType == ItemTypeEnum.ValueArray)
        {
            isWritable = true;
            IdedNonValueItemReferenceIdentifier arrayId = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.ValueArray, new CompoundKey(elements));
            List<AttributeSpecifier> attributes = new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Handling) };
            EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier(arrayId, attributes, callHandleContext);
            AttributeResult handling = EddBlock.GetAttributes(attributesSpecifier).ToList().First(x => x.AttributeName == AttributeNameEnum.Handling);

            if (handling.Status.IsSuccessful && handling.Value != null
                && ((AttributeHandlingEnum)handling.Value & AttributeHandlingEnum.Write) != AttributeHandlingEnum.Write)
            {
                isWritable = false;
                _ccsLogger.Log(new LogEntry("We are trying to write a value array which the DD says is read only", TraceEventType.Warning));
            }
        }
        else if (elements.Last().ItemType == ItemTypeEnum.Record)
        {
            isWritable = true;
            List<ReferenceIdentifierElement> memberElements = elements.ToList();
            // The Members keyword is appended with id 0 to address the record's member collection
            // for the children query.
            memberElements.Add(new ReferenceIdentifierElement(ItemTypeEnum.Members, 0u));
            EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Members, new CompoundKey(memberElements)), callHandleContext);

            foreach (EddServiceReference member in EddBlock.GetChildren(childrenSpecifier))
            {
                ReferenceIdentifierElement lastElement = member.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
                IdedValueItemReferenceIdentifier memberId = new IdedValueItemReferenceIdentifier(lastElement.ItemId, lastElement.ItemType);
                List<AttributeSpecifier> attributes = new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Handling) };
                EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier(memberId, attributes, callHandleContext);
                AttributeResult handling = EddBlock.GetAttributes(attributesSpecifier).ToList().First(x => x.AttributeName == AttributeNameEnum.Handling);

                if (handling.Status.IsSuccessful && handling.Value != null
                    && ((AttributeHandlingEnum)handling.Value & AttributeHandlingEnum.Write) != AttributeHandlingEnum.Write)
                {
                    isWritable = false;
                    break;
                }
            }
        }

        return isWritable;
    }

    /// <summary>
    /// Builds the description for a whole item at index parentIndex plus its EddBlock parameter
    /// offset (for example block 200 plus offset 7 gives 207). Convert.ToUInt16 throws if the sum
    /// exceeds 65535. A Variable becomes a WrappedValueItem, a ValueArray a RangeItem with element
    /// count and type definition, a Record a ValueIdListItem with member ids, and a VariableList a
    /// CollectionItem. Any other type returns null.
    /// </summary>
    private ItemIdentifierBase CreateItem(CallHandleContext callHandleContext, uint parentIndex, List<ReferenceIdentifierElement> elements)
    {
        ReferenceIdentifierElement lastElement = elements.Last();

        if (lastElement.ItemType == ItemTypeEnum.Variable)
        {
            IdedValueItemReferenceIdentifier valueId = new IdedValueItemReferenceIdentifier(lastElement.ItemType, new CompoundKey(elements), new CompoundKey(elements));
            ushort valueIndex = Convert.ToUInt16(parentIndex + EddBlock.GetParamOffset(callHandleContext, valueId, lastElement.ItemId));
            return new WrappedValueItem(valueId, valueIndex);
        }

        ItemIdentifierBase paramInfo = null;
        ReferenceIdentifierBuilder referenceIdentifierBuilder = new ReferenceIdentifierBuilder();
        IdedNonValueItemReferenceIdentifier itemId = new IdedNonValueItemReferenceIdentifier(lastElement.ItemType, new CompoundKey(elements));

        if (lastElement.ItemType == ItemTypeEnum.ValueArray)
        {
            List<AttributeSpecifier> attributes = new List<AttributeSpecifier>
            {
                new AttributeSpecifier(AttributeNameEnum.TypeDefinition),
                new AttributeSpecifier(AttributeNameEnum.NumberOfElements)
            };
            EddAttributesSpecifier attributesSpecifier = new EddAttributesSpecifier(itemId, attributes, callHandleContext);
            List<AttributeResult> results = EddBlock.GetAttributes(attributesSpecifier).ToList();

            // First throws if EddBlock returns no result for the attribute; a result with a failed
            // status throws StatusException with that status.
            AttributeResult typeDefinition = results.First(x => x.AttributeName == AttributeNameEnum.TypeDefinition);
            if (!typeDefinition.Status.IsSuccessful)
            {
                throw new StatusException(typeDefinition.Status, string.Format("Unable to get type definition for {0}", itemId));
            }

            AttributeResult numberOfElements = results.First(x => x.AttributeName == AttributeNameEnum.NumberOfElements);
            if (!numberOfElements.Status.IsSuccessful)
            {
                throw new StatusException(numberOfElements.Status, string.Format("Unable to get number of elements for {0}", itemId));
            }

            ushort arrayIndex = Convert.ToUInt16(parentIndex + EddBlock.GetParamOffset(callHandleContext, itemId, lastElement.ItemId));
            paramInfo = new RangeItem(itemId, arrayIndex, Convert.ToUInt32(numberOfElements.Value), Convert.ToUInt32(typeDefinition.Value));
        }
        else if (lastElement.ItemType == ItemTypeEnum.Record)
        {
            EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(referenceIdentifierBuilder.CreateAttributeKeywordReferenceIdentifier((IDdAttributeAccessIdentifier)itemId, ItemTypeEnum.Members), callHandleContext);
            List<uint> memberIds = EddBlock.GetChildren(childrenSpecifier)
                                           .Select(x => x.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId)
                                           .ToList();
            ushort recordIndex = Convert.ToUInt16(parentIndex + EddBlock.GetParamOffset(callHandleContext, itemId, lastElement.ItemId));
            paramInfo = new ValueIdListItem(itemId, recordIndex, memberIds);
        }
        else if (lastElement.ItemType == ItemTypeEnum.VariableList)
        {
            IEnumerable<EddServiceReference> listMembers = EddBlock.GetVariableListById(itemId, callHandleContext);
            List<IdedValueItemReferenceIdentifier> members = new List<IdedValueItemReferenceIdentifier>();

            foreach (EddServiceReference member in listMembers)
            {
                ItemTypeEnum memberType = member.EddServiceReferenceIdentifier.ResolvedItemType;
                CompoundKey memberKey = member.EddServiceReferenceIdentifier.AttributeAccessKey;

                if (memberType == ItemTypeEnum.Variable)
                {
                    members.Add(referenceIdentifierBuilder.CreateValueAppendedReferenceIdentifier((DdItemReferenceIdentifier)itemId, memberType, memberKey));
                }
                else
                {
                    // Non-variable list members are expanded into their children: array elements
                    // are numbered from 0 and record members from 1, counting up for each child.
                    ItemTypeEnum childType = ItemTypeEnum.Members;
                    uint childIndex = 1u;
                    if (memberType == ItemTypeEnum.ValueArray)
                    {
                        childType = ItemTypeEnum.Elements;
                        childIndex = 0u;
                    }

                    AttributeKeywordReferenceIdentifier childrenId = referenceIdentifierBuilder.CreateAttributeKeywordReferenceIdentifier(memberKey, childType);
                    EddChildrenSpecifier childrenSpecifier = new EddChildrenSpecifier(childrenId, callHandleContext);
                    foreach (EddServiceReference child in EddBlock.GetChildren(childrenSpecifier))
                    {
                        members.Add(referenceIdentifierBuilder.CreateValueAppendedReferenceIdentifier((ReferenceIdentifier)itemId, childrenId, childIndex, child.EddServiceReferenceIdentifier.AttributeAccessKey));
                        childIndex++;
                    }
                }
            }

            // The sequence and kind come from the view cache filled by ResolveWholeParameter. If
            // the list is not cached yet, the block's cache is filled first.
            ItemReference itemReference = GetCachedItemReference(itemId);
            if (itemReference == null)
            {
                ResolveWholeParameter(callHandleContext, itemId);
                itemReference = GetCachedItemReference(itemId);
            }
            paramInfo = new CollectionItem(itemId, itemReference.Sequence, itemReference.Kind, members);
        }

        return paramInfo;
    }

    /// <summary>
    /// Describes a single array or record element as a SingleValueItem. Its index is parentIndex
    /// plus the offset looked up with the element's value identifier and the container id at the
    /// fourth key element from the end, matching the layout IsArrayOrRecordElement checks.
    /// </summary>
    private ItemIdentifierBase CreateParamInfoForArrayTypeParameters(CallHandleContext fdiOperation, uint parentIndex, List<ReferenceIdentifierElement> elements)
    {
        int count = elements.Count;
        IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier = new IdedValueItemReferenceIdentifier(
                                                                                                                elements.Last().ItemType,
                            new CompoundKey(elements),
                            new CompoundKey(elements));

        ushort index = Convert.ToUInt16(parentIndex + EddBlock.GetParamOffset(fdiOperation, idedValueItemReferenceIdentifier, elements.ElementAt(count - 4).ItemId));
        return new SingleValueItem(idedValueItemReferenceIdentifier, index);
    }

    /// <summary>
    /// True only when the last key element is a Variable with the Generalenum member id, the shape
    /// ResolveReference builds and ResolveWholeParameter passes through unchanged.
    /// </summary>
    public bool IsReferenceSupported(IdedValueItemReferenceIdentifier id)
    {
        ReferenceIdentifierElement lastElement = ((IdedItemReferenceIdentifier)id).AttributeAccessKey.KeyElements.Last();
        if (lastElement.ItemType == ItemTypeEnum.Variable && lastElement.ItemId == ConfigConstants.ItemId_Attr_Generalenum_member)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Readiness is reported from InDbmount, which the constructor sets to false.
    /// </summary>
    bool IWriteHandler.IsReady
    {
        get { return InDbmount; }
    }

    #endregion
}

/*
 * Builds the request bytes for a device command and turns its reply back into per-item value
 * entries, running variable actions around each read or write. EncodeWriteCommand runs pre-read
 * actions for read commands, then walks the request items in order. For each reference it picks a
 * value, runs pre-write actions on it and appends it through the codec chosen by the item's
 * parameter type. TryProcessCommandResponse decides from the response code whether the whole reply
 * counts as failed; otherwise it decodes each reply item with the same codecs, the same bit-width
 * rule and the same post actions, and assigns a data quality.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Configuration.Protocol.Hart;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

public class WriteCommandHandler : 
    HartCommandProcessor,
    ICommandHandler
{
    private const RequestOperation ReadOperation = RequestOperation.Read;
    private const RequestOperation WriteOperation = RequestOperation.Write;

    private const VariableActionType PreReadAction = VariableActionType.PreReadVariableAction;
    private const VariableActionType PostReadAction = VariableActionType.PostReadVariableAction;
    private const VariableActionType PreWriteAction = VariableActionType.PreWriteVariableAction;
    private const VariableActionType PostWriteAction = VariableActionType.PostWriteVariableAction;

    /// <summary>
    /// Every variable action call in both methods is given the handle of this workspace.
    /// </summary>
    private const WorkspaceId ActiveWorkspace = (WorkspaceId)1;

    /// <summary>
    /// Qualities used for reply entries: Good on success, DeviceError when the response counts as
    /// failed, StatusError when a post action aborts, and InvalidDataFromDevice when a decoded
    /// value is null.
    /// </summary>
    private const QualityEnum QualityGood = QualityEnum.Good;
    private const QualityEnum QualityCommunicationFailure = QualityEnum.DeviceError;
    private const QualityEnum QualityBadStatus = QualityEnum.StatusError;
    private const QualityEnum QualityNoData = QualityEnum.InvalidDataFromDevice;

    /// <summary>
    /// A parameter of this type may legally have no value: if the device read reports
    /// InvalidDataFromDevice for it, encoding goes on with a null value instead of throwing.
    /// </summary>
    private const VariableTypeEnum OptionalValueType = (VariableTypeEnum)15;

    private const ResponseCodeType SuccessResponse = ResponseCodeType.Success;
    private const ResponseCodeType WarningResponse = ResponseCodeType.MiscWarning;
    private const ResponseCodeType ErrorResponse = (ResponseCodeType)2;

    private const ConfigurationStatusCode InvalidCommandDefinition = (ConfigurationStatusCode)3;
    /// <summary>
    /// Status codes that still let a default-quality read value with StatusError quality be used
    /// for encoding; see the switch in EncodeWriteCommand.
    /// </summary>
    private const ConfigurationStatusCode TolerableValueStatusA = (ConfigurationStatusCode)25;
    private const ConfigurationStatusCode TolerableValueStatusB = (ConfigurationStatusCode)26;
    private const ConfigurationStatusCode TolerableValueStatusC = (ConfigurationStatusCode)53;
    private const ConfigurationStatusCode ValueNotAvailable = (ConfigurationStatusCode)35;
    private const ConfigurationStatusCode InvalidCommandItem = (ConfigurationStatusCode)36;
    private const ConfigurationStatusCode PreReadActionAborted = ConfigurationStatusCode.PreReadActionAborted;
    private const ConfigurationStatusCode PostReadActionAborted = ConfigurationStatusCode.PostReadActionAborted;
    private const ConfigurationStatusCode PreWriteActionAborted = ConfigurationStatusCode.PreWriteActionAborted;
    private const ConfigurationStatusCode PostWriteActionAborted = ConfigurationStatusCode.PostWriteActionAborted;

    /// <summary>
    /// The codecs are passed to the base processor by position, so reordering them changes which
    /// base parameter each one fills; several codec types, such as BitFieldCodec, appear more than
    /// once.
    /// </summary>
    public WriteCommandHandler(IEddService eddService, IActionHandler actionHandler, ILogger logger) : 
        base(eddService, new FloatCodec(), new DoubleCodec(), new IntegerCodec(), new BitFieldCodec(), new ByteArrayCodec(), new BitFieldCodec(), new Base64Codec(), new BitFieldCodec(), new PaddedStringCodec(), new BitFieldCodec(), new DateTimeCodec(), new DateTimeCodec2(), new DefaultCodec(), new BitFieldCodec(), new AlternateCodec(), new Base64Variant('\0', true), new BitFieldCodec(), new BooleanCodec(), new ZeroPaddedStringCodec(), new BitFieldCodec(), new ByteCodec(), actionHandler, logger)
    {
    }
    
    /// <summary>
    /// Writes the encoded request into commandData. It throws a StatusException when a pre-read or
    /// pre-write action aborts, when a needed value cannot be obtained, or when a request item is
    /// neither a reference nor a constant integer.
    /// </summary>
    public void EncodeWriteCommand(RequestContext commandDefinition, IWorkspaceDirector workspaceDirector, WriteValueInfo valueInfo, CallHandleContext callHandleContext, out byte[] commandData)
    {
        if (commandDefinition == null)
        {
            throw new ArgumentNullException("commandDefinition");
        }
        if (workspaceDirector == null)
        {
            throw new ArgumentNullException("workspaceDirector");
        }
        // Items are appended to this buffer in request-item order, and its Offset marks how many
        // bytes were written.
        ByteBuffer commandStyleData = new ByteBuffer();
        // Pre-read actions run only for read operations, over the reply items, before any request
        // bytes are produced. A single abort stops the encoding.
        foreach (CommandDataItem replyItem in ((CommandRequest)commandDefinition).GetTransaction().ReplyItems)
        {
            if (replyItem is ReferenceItem readItem && commandDefinition.GetOperation() == ReadOperation)
            {
                object readValue = null;
                if (!actionExecutor.ExecuteVariableActions(callHandleContext, ((IdentifiedValueProvider)commandDefinition).GetOutputIdentifiers(), PreReadAction, workspaceDirector.GetWorkspaceHandle(ActiveWorkspace), readItem.ReferenceIdentifier, ref readValue, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _))
                {
                    throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(PreReadActionAborted), string.Format("The pre read action(s) aborted for ItemReference [{0}]", ((ReferenceIdentifier)readItem.ReferenceIdentifier).ToFullString()));
                }
            }
        }
        foreach (CommandDataItem requestItem in ((CommandRequest)commandDefinition).GetTransaction().RequestItems)
        {
            if (requestItem is ReferenceItem referenceItem)
            {
                ParameterTypeAndSize parameterTypeAndSize = base.ConfigurationProvider.GetParameterTypeAndSize(referenceItem.ReferenceIdentifier, callHandleContext);
                // The codec is looked up by parameter type, so encoding needs one registered in
                // assemblers for every type a request item can have.
                IIndexedValueAccessor codec = assemblers[parameterTypeAndSize.Type];
                ICallContext callContext = workspaceDirector.CallContextManager.GetCallContext(callHandleContext.CallHandle);
                object value;
                // Value order: first the caller's write value if its identifier matches this item,
                // then the value cached in the call context, and only as a last step a read from
                // the device.
                if (valueInfo != null && ((ReferenceIdentifier)valueInfo.ValueIdentifier).Equals((ReferenceIdentifier)referenceItem.ReferenceIdentifier))
                {
                    value = valueInfo.Value;
                }
                else
                {
                    value = callContext.GetValue(referenceItem.ReferenceIdentifier);
                    if (value == null)
                    {
                        Velledex.CCS.Common.Status.Status readStatus = null;
                        GetValueSpecifier getValueSpecifier = new GetValueSpecifier((DdItemReferenceIdentifier)referenceItem.ReferenceIdentifier, callContext.Workspace.WorkspaceHandle, callHandleContext.Context);
                        // The callback is empty, so the result is collected only through the
                        // EndGetUnscaledValue call that follows.
                        IAsyncResult pendingRead = workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, callHandleContext, asyncResult => { }, null);
                        Value readValue = workspaceDirector.EndGetUnscaledValue(pendingRead);
                        bool noValueExpected = false;
                        // A usable, non-default quality takes the data directly. Otherwise the
                        // quality's additional information becomes the status attached to any
                        // ValueNotAvailable error raised below.
                        if (readValue.Quality.IsUsable && !readValue.Quality.IsDefault)
                        {
                            value = readValue.Data;
                        }
                        else
                        {
                            readStatus = (readValue.Quality.AdditionalInformation as Velledex.CCS.Common.Status.Status);
                            if (readValue.Quality.IsDefault)
                            {
                                if (readValue.Quality.AdditionalInformation is DataQuality dataQuality)
                                {
                                    // A default quality that wraps StatusError with one of the
                                    // three tolerable status codes still supplies its data. Any
                                    // other status code leaves value null, which leads to the
                                    // throw below.
                                    if (dataQuality.Quality == QualityBadStatus)
                                    {
                                        readStatus = (dataQuality.AdditionalInformation as Velledex.CCS.Common.Status.Status);
                                        if (dataQuality.AdditionalInformation is Velledex.CCS.Common.Status.Status status && status.StatusData is ConfigurationStatusCode)
                                        {
                                            switch ((ConfigurationStatusCode)status.StatusData)
                                            {
                                                case TolerableValueStatusC:
                                                case TolerableValueStatusB:
                                                case TolerableValueStatusA:
                                                    value = readValue.Data;
                                                    break;
                                            }
                                        }
                                    }
                                    else if (dataQuality.Quality == QualityNoData && parameterTypeAndSize.Type == OptionalValueType)
                                    {
                                        noValueExpected = true;
                                    }
                                }
                            }
                        }
                        // Example: an integer item whose read comes back as a default quality
                        // wrapping InvalidDataFromDevice is not the optional type, so
                        // noValueExpected stays false and ValueNotAvailable is thrown with the
                        // command's transaction number.
                        if (value == null && !noValueExpected)
                        {
                            throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(ValueNotAvailable, readStatus), string.Format("Command [{0}] - could not retrieve Value for [{1}] - [{2}]", ((CommandRequest)commandDefinition).GetTransaction().TransactionNumber, ((ReferenceIdentifier)referenceItem.ReferenceIdentifier).ToFullString(), readValue.Quality.Quality));
                        }
                    }
                }
                // Pre-write actions take the value by ref and may replace it before encoding. They
                // run only for write operations, and an abort throws.
                if (commandDefinition.GetOperation() == WriteOperation && !actionExecutor.ExecuteVariableActions(callHandleContext, null, PreWriteAction, workspaceDirector.GetWorkspaceHandle(ActiveWorkspace), referenceItem.ReferenceIdentifier, ref value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _))
                {
                    throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(PreWriteActionAborted), string.Format("The pre write action(s) aborted for ItemReference [{0}]", ((ReferenceIdentifier)referenceItem.ReferenceIdentifier).ToFullString()));
                }
                // If bit 0x8000 of the item's flag is set, the item's own Width is used as the bit
                // count; otherwise the parameter size in bytes times eight is used. Example: a
                // flag with that bit and Width 12 gives 12 bits, while no flag and Size 4 gives 32
                // bits.
                uint sizeBits = (uint)(((((int)referenceItem.Flag) & 0x8000) != 0) ? referenceItem.Width : parameterTypeAndSize.Size * 8);
                codec.SetIndexedValue(value, sizeBits, commandStyleData);
            }
            else if (requestItem is ConstantInteger constantInteger)
            {
                // Constant integers are written through the shared constant codec and need no
                // lookup, actions or value resolution.
                constantCodec.SetValue(constantInteger.Value, commandStyleData);
            }
            else
            {
                string message = string.Format("Command: {0}:{1}/{2} has an invalid item", commandDefinition.GetName(), commandDefinition.GetRequestId(), ((CommandRequest)commandDefinition).GetTransaction().TransactionNumber);
                throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(InvalidCommandItem), message);
            }
        }
        // Only the first Offset bytes are copied, so any unused capacity in the buffer does not
        // reach the command data.
        commandData = new byte[commandStyleData.Offset];
        Buffer.BlockCopy(commandStyleData.Buffer, 0, commandData, 0, commandStyleData.Offset);
    }

    /// <summary>
    /// Returns true only when the response is treated as failed; in that case every reference reply
    /// item gets a null value with DeviceError quality. Otherwise it returns false, with one entry
    /// per reply item in reply order.
    /// </summary>
    public bool TryProcessCommandResponse(RequestBase requestData, RequestContext commandDefinition, GpeResponseData response, IWorkspaceDirector workspaceDirector, CallHandleContext callHandleContext, out List<ParsedResponseEntry> commandResultsData)
    {
        if (commandDefinition == null)
        {
            throw new ArgumentNullException("commandDefinition");
        }
        if (response == null)
        {
            throw new ArgumentNullException("gpeResponseData");
        }
        if (workspaceDirector == null)
        {
            throw new ArgumentNullException("workspaceDirector");
        }
        commandResultsData = new List<ParsedResponseEntry>();
        byte[] dataBytes = response.ResponseData;
        List<CommandDataItem> dataItems = ((CommandRequest)commandDefinition).GetTransaction().ReplyItems.ToList();
        // A write whose response carries no data and whose command declares no reply items is
        // parsed against its own request bytes and request items. The written values are then
        // decoded and reported as the result.
        if (commandDefinition.GetOperation() == WriteOperation && (dataBytes == null || dataBytes.Length == 0) && dataItems.Count == 0)
        {
            dataBytes = requestData.RequestData;
            dataItems = ((CommandRequest)commandDefinition).GetTransaction().RequestItems.ToList();
        }
        ByteBuffer buffer = new ByteBuffer(dataBytes);
        // This check comes after the buffer is created, and dataItems comes from ToList, so it does not
        // catch a missing reply collection.
        if (dataItems == null)
        {
            throw new Velledex.CCS.Common.Status.StatusException(new ConfigurationStatus(InvalidCommandDefinition));
        }
        bool failed = false;
        // A zero response code skips the lookup. Any other code is mapped through the
        // configuration to a response type.
        if (response.ResponseCode != 0)
        {
            CommandResponseCode responseCode = base.ConfigurationProvider.GetCommandResponseCodeByCommandItemId(callHandleContext, commandDefinition.GetRequestId(), ((CommandRequest)commandDefinition).GetTransaction().TransactionNumber, (byte)response.ResponseCode);
            if (responseCode.Type != SuccessResponse)
            {
                // Error and Warning types fail the response only when the reply buffer is empty,
                // there are more than two data items and the type is Error. Example: an Error code
                // with empty data and four items fails, while the same code with data present, or
                // any Warning, goes on to decoding. Every other non-success type fails at once.
                if (responseCode.Type == ErrorResponse || responseCode.Type == WarningResponse)
                {
                    if (buffer.Buffer.Length == 0 && dataItems.Count > 2 && responseCode.Type == ErrorResponse)
                    {
                        failed = true;
                    }
                }
                else
                {
                    failed = true;
                }
            }
        }
        if (failed)
        {
            foreach (CommandDataItem item in dataItems)
            {
                if (item is ReferenceItem failedItem)
                {
                    commandResultsData.Add(new DdValueItem(failedItem.ReferenceIdentifier, null, new DataQuality(QualityCommunicationFailure, null, QualityGood)));
                }
            }
            return true;
        }
        if (commandDefinition.GetOperation() == WriteOperation)
        {
            // Request references that also appear in the reply get their post-write actions in the
            // decoding loop below. This pass covers only those absent from it, using the value
            // cached in the call context.
            foreach (CommandDataItem requestItem in ((CommandRequest)commandDefinition).GetTransaction().RequestItems.ToList())
            {
                if (requestItem is ReferenceItem writtenItem)
                {
                    bool isInReply = false;
                    // The scan starts at index 2, so the first two reply entries are never matched
                    // against written items.
                    for (int replyIndex = 2; replyIndex < dataItems.Count; replyIndex++)
                    {
                        if (dataItems[replyIndex] is ReferenceItem replyItem && ((ReferenceIdentifier)replyItem.ReferenceIdentifier).Equals((ReferenceIdentifier)writtenItem.ReferenceIdentifier))
                        {
                            isInReply = true;
                            break;
                        }
                    }
                    if (!isInReply)
                    {
                        object writtenValue = workspaceDirector.CallContextManager.GetCallContext(callHandleContext.CallHandle).GetValue(writtenItem.ReferenceIdentifier);
                        // An abort here is only logged as a warning; it does not change any result
                        // entry or the return value.
                        if (!actionExecutor.ExecuteVariableActions(callHandleContext, null, PostWriteAction, workspaceDirector.GetWorkspaceHandle(ActiveWorkspace), writtenItem.ReferenceIdentifier, ref writtenValue, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _))
                        {
                            ConfigurationStatus actionStatus = new ConfigurationStatus(PostWriteActionAborted);
                            LogEntry logEntry = new LogEntry(string.Format("The Post {0} Action(s) aborted for ItemReference [{1}].", commandDefinition.GetOperation(), ((ReferenceIdentifier)writtenItem.ReferenceIdentifier).ToFullString()), (IEnumerable<string>)new List<string> { "General", "BuiltinSupport" }, TraceEventType.Warning);
                            ((IDictionary<string, object>)logEntry.ExtendedProperties).Add("Status", actionStatus);
                            base.GetLogger().Log(logEntry);
                        }
                    }
                }
            }
        }
        // The buffer is read sequentially, so items must be decoded in reply order with the same
        // bit widths the device used; a wrong width shifts every later item.
        for (int index = 0; index < dataItems.Count; index++)
        {
            CommandDataItem item = dataItems[index];
            ParsedResponseEntry responseItem;
            if (item is ReferenceItem referenceItem)
            {
                ParameterTypeAndSize parameterTypeAndSize = base.ConfigurationProvider.GetParameterTypeAndSize(referenceItem.ReferenceIdentifier, callHandleContext);
                IIndexedValueAccessor codec = assemblers[parameterTypeAndSize.Type];
                uint sizeBits = (uint)(((((int)referenceItem.Flag) & 0x8000) != 0) ? referenceItem.Width : parameterTypeAndSize.Size * 8);
                object value = codec.GetIndexedValue(sizeBits, buffer, parameterTypeAndSize.Size);
                ConfigurationStatus actionStatus = null;
                if (commandDefinition.GetOperation() == ReadOperation)
                {
                    // Post-read actions get the command's output identifiers and may change the
                    // decoded value by ref, just as post-write actions below do with a null
                    // identifier list.
                    if (!actionExecutor.ExecuteVariableActions(callHandleContext, ((IdentifiedValueProvider)commandDefinition).GetOutputIdentifiers(), PostReadAction, workspaceDirector.GetWorkspaceHandle(ActiveWorkspace), referenceItem.ReferenceIdentifier, ref value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _))
                    {
                        actionStatus = new ConfigurationStatus(PostReadActionAborted);
                    }
                }
                else if (commandDefinition.GetOperation() == WriteOperation)
                {
                    if (!actionExecutor.ExecuteVariableActions(callHandleContext, null, PostWriteAction, workspaceDirector.GetWorkspaceHandle(ActiveWorkspace), referenceItem.ReferenceIdentifier, ref value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _))
                    {
                        actionStatus = new ConfigurationStatus(PostWriteActionAborted);
                    }
                }
                DataQuality dataQuality = new DataQuality(QualityGood, null, QualityGood);
                // An aborted post action takes precedence over the decoded value: the value is
                // dropped and the abort status is carried in a StatusError quality. Only a null
                // value with no abort gets InvalidDataFromDevice.
                if (actionStatus != null)
                {
                    LogEntry logEntry = new LogEntry(string.Format("The Post {0} Action(s) aborted for ItemReference [{1}]. Setting DataQuality to {2}", commandDefinition.GetOperation(), ((ReferenceIdentifier)referenceItem.ReferenceIdentifier).ToFullString(), actionStatus.StatusData), (IEnumerable<string>)new List<string> { "General", "BuiltinSupport" }, TraceEventType.Warning);
                    ((IDictionary<string, object>)logEntry.ExtendedProperties).Add("Status", actionStatus);
                    base.GetLogger().Log(logEntry);
                    value = null;
                    dataQuality = new DataQuality(QualityBadStatus, actionStatus, QualityGood);
                }
                else if (value == null)
                {
                    dataQuality = new DataQuality(QualityNoData, null, QualityGood);
                }
                responseItem = new DdValueItem(referenceItem.ReferenceIdentifier, value, dataQuality);
            }
            else
            {
                // Items that are not references are decoded with the constant codec and reported
                // as an ErrorResponseItem holding that integer.
                object statusValue = constantCodec.GetValue(buffer);
                responseItem = new ErrorResponseItem((int)statusValue);
            }
            commandResultsData.Add(responseItem);
        }
        return false;
    }
}

/*
 * Packs outgoing request bytes and unpacks response bytes for a request definition. For each item
 * it picks a field marshaller by parameter type and runs the configured variable actions around
 * it. BuildWriteData walks the write items in order, taking each value from the caller or from the
 * workspace's current unscaled value, and appends them all to one buffer. ParseWriteResponse walks
 * every item of the definition and reads each one in turn from the response. FieldMarshaller and
 * ParameterTypeSizeMapService belong to the base class, which receives the codec list from the
 * constructor.
 */
extern alias Hart;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

public class OperationService : ReadWriteServiceBase, IWriteProtocolCodec
{
    /// <summary>
    /// The codecs are passed positionally, so their order is what the base constructor expects, and
    /// reordering or removing one changes which codec sits at each position.
    /// </summary>
    public OperationService(IEddService eddService, IActionHandler actionHandler, ILogger logger) : base(eddService, new Hart::FloatCodec(), new Hart::DoubleCodec(), new IntegerCodec(), new ConstantByteCodec(0xff), new BitFieldCodec(), new DateTimeCodec(), new ByteArrayCodec(), new BitFieldCodec(), new PaddedStringCodec(), new BitFieldCodec(), new BitFieldCodec(), new DateTimeCodec2(), new DateTimeCodec(), new DefaultCodec(), new BitFieldCodec(), new Base64Variant(' ', false), new Base64Codec(), new ZeroPaddedStringCodec(), new ByteArrayCodec(), new BitFieldCodec(), new ByteCodec(), actionHandler, logger)
    {
    }

    /// <summary>
    /// For a Read it only runs the pre-read actions for every item and returns null, so callers
    /// must handle a null result for reads. For other operations it packs each item of
    /// GetValueItems in order, so the byte layout follows that sequence. An exception on any item
    /// aborts the whole build, and no partial buffer is returned.
    /// </summary>
    public byte[] BuildWriteData(ItemIdentifierBase requestDefinition, RequestOperation operation, IWorkspaceDirector workspaceDirector, WriteValueInfo valueWritten, CallHandleContext callContext)
    {
        if (requestDefinition == null)
        {
            throw new ArgumentNullException("requestDefinition");
        }
        if (workspaceDirector == null)
        {
            throw new ArgumentNullException("workspaceDirector");
        }
        ByteBuffer requestBuffer = new ByteBuffer();
        if (operation == RequestOperation.Read)
        {
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> readActionResults = null;
            foreach (IdedValueItemReferenceIdentifier readIdentifier in requestDefinition.GetAllValueItems)
            {
                object readValue = null;
                // The actions run against the edit workspace handle. A false result means an
                // action aborted, which stops the loop at that item with a StatusException.
                if (!this.ActionHandler.ExecuteVariableActions(callContext, null, VariableActionType.PreRead, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit), readIdentifier, ref readValue, out readActionResults))
                {
                    throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.PreReadActionAborted), $"The pre read action(s) aborted for ItemReference [{readIdentifier.ToFullString()}]");
                }
            }
            return null;
        }
        List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> writeActionResults = null;
        foreach (IdedValueItemReferenceIdentifier identifier in requestDefinition.GetValueItems)
        {
            // Type selects the marshaller. Size is in bytes for most types but in bits for
            // ByteString, which is why the bit-size step below treats them differently.
            ParameterTypeAndSize size = base.ParameterTypeSizeMapService.GetParameterTypeAndSize(identifier, callContext);
            IIndexedValueAccessor marshaller = base.FieldMarshaller[size.Type];
            ICallContext context = workspaceDirector.CallContextManager.GetCallContext(callContext.CallHandle);
            object argumentValue = null;
            // A value supplied by the caller is used only for the item it names. Every other item
            // in the request is filled from the workspace, so the packed request is complete.
            if ((valueWritten != null) && valueWritten.ValueIdentifier.Equals(identifier))
            {
                argumentValue = valueWritten.Value;
            }
            else
            {
                // The max age is set to DefaultCallContext.MaxAgeConstant only around this fetch
                // and restored right after, so later calls on the same context see the original
                // setting.
                uint savedMaxAge = context.Context.Context.MaxAge;
                uint maxAgeConstant = Velledex.CCS.Common.Contexts.DefaultCallContext.MaxAgeConstant;
                callContext.Context.SetMaxAge(maxAgeConstant);
                GetValueSpecifier getValueSpecifier = new GetValueSpecifier((DdItemReferenceIdentifier) identifier, context.Workspace.WorkspaceHandle, callContext.Context);
                // The callback is empty and EndGetUnscaledValue is called at once, so this fetch
                // blocks until the value arrives.
                IAsyncResult iar = workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, callContext, asyncResult => { }, null);
                Value currentValue = workspaceDirector.EndGetUnscaledValue(iar);
                callContext.Context.SetMaxAge(savedMaxAge);
                // Only a usable, non-default value is taken directly. Anything else is either
                // accepted by the out-of-range case below or makes the build throw.
                if (currentValue.Quality.IsUsable && !currentValue.Quality.IsDefault)
                {
                    argumentValue = currentValue.Data;
                }
                else
                {
                    // The status is kept so it can become the inner status of the exception thrown
                    // when no value is found.
                    Status status = currentValue.Quality.AdditionalInformation as Status;
                    if (currentValue.Quality.IsDefault)
                    {
                        DataQuality dataQuality = currentValue.Quality.AdditionalInformation as DataQuality;
                        if (dataQuality != null)
                        {
                            // A default value whose quality is ValueOutOfRange with an
                            // OutOfRange configuration status is still packed, so a stored
                            // out-of-range value can be sent back unchanged.
                            if (dataQuality.Quality == QualityEnum.ValueOutOfRange)
                            {
                                // For a default value out of range, the nested Status replaces the
                                // outer one as the status attached to any exception below.
                                status = dataQuality.AdditionalInformation as Status;
                                Status info = dataQuality.AdditionalInformation as Status;
                                if ((info != null) && (info.StatusData is ConfigurationStatusCode))
                                {
                                    ConfigurationStatusCode statusData = (ConfigurationStatusCode) info.StatusData;
                                    if (statusData == ConfigurationStatusCode.OutOfRange)
                                    {
                                        argumentValue = currentValue.Data;
                                    }
                                }
                            }
                        }
                    }
                    // A value that is not usable, or a default value without the ValueOutOfRange
                    // quality and OutOfRange status, leaves argumentValue null and ends here.
                    if (argumentValue == null)
                    {
                        throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.UnableToRetrieveValueForBufferUpdate, status), $"Could not retrieve Value for [{identifier.ToFullString()}] with quality [{currentValue.Quality.Quality}]");
                    }
                }
            }
            // Pre-write actions run only for Write and may replace argumentValue by reference
            // before packing. Other non-Read operations pack the value without running them.
            if ((operation == RequestOperation.Write) && !this.ActionHandler.ExecuteVariableActions(callContext, null, VariableActionType.PreWriteVariableAction, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit), identifier, ref argumentValue, out writeActionResults))
            {
                throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.PreWriteActionAborted), $"The pre write action(s) aborted for ItemReference [{identifier.ToFullString()}]");
            }
            // Example: an item of Size 4 that is not a ByteString is written with 32 bits. A
            // ByteString of Size 24 is written with 24 bits, because its Size is already in bits.
            uint bitSize = size.Size;
            if (size.Type != VariableTypeEnum.ByteString)
            {
                bitSize = size.Size * 8u;
            }
            marshaller.SetIndexedValue(argumentValue, bitSize, requestBuffer);
        }
        // Offset is the number of bytes written, so the copy trims the buffer to exactly the
        // packed data.
        byte[] requestBytes = new byte[requestBuffer.Offset];
        Buffer.BlockCopy(requestBuffer.Buffer, 0, requestBytes, 0, requestBuffer.Offset);
        return requestBytes;
    }

    /// <summary>
    /// Decodes one entry per item of GetAllValueItems, in order, from consecutive bytes of
    /// responseData. The response layout must therefore match that order and the sizes from the
    /// type map. Action aborts are reported through quality instead of exceptions.
    /// </summary>
    public List<ParsedResponseEntry> ParseWriteResponse(ItemIdentifierBase requestDefinition, RequestOperation operation, byte[] responseData, IWorkspaceDirector workspaceDirector, CallHandleContext callContext)
    {
        if (requestDefinition == null)
        {
            throw new ArgumentNullException("requestDefinition");
        }
        if (responseData == null)
        {
            throw new ArgumentNullException("responseData");
        }
        if (workspaceDirector == null)
        {
            throw new ArgumentNullException("workspaceDirector");
        }
        List<ParsedResponseEntry> results = new List<ParsedResponseEntry>();
        ByteBuffer responseBuffer = new ByteBuffer(responseData);
        List<IdedValueItemReferenceIdentifier> replyItems = requestDefinition.GetAllValueItems.ToList<IdedValueItemReferenceIdentifier>();
        if (replyItems == null)
        {
            throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidRequestDefinition));
        }
        List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> actionResults = null;
        foreach (IdedValueItemReferenceIdentifier identifier in replyItems)
        {
            ParameterTypeAndSize size = base.ParameterTypeSizeMapService.GetParameterTypeAndSize(identifier, callContext);
            IIndexedValueAccessor marshaller = base.FieldMarshaller[size.Type];
            // Example: a non-ByteString of Size 2 reads 16 bits from 2 bytes. A ByteString of Size
            // 20 reads 20 bits with a byte count of 2, since the integer division truncates.
            uint bitSize = size.Size * 8u;
            ushort byteCount = size.Size;
            if (size.Type == VariableTypeEnum.ByteString)
            {
                bitSize = size.Size;
                byteCount = (ushort) (size.Size / 8);
            }
            object value = marshaller.GetIndexedValue(bitSize, responseBuffer, byteCount);
            ConfigurationStatus actionStatus = null;
            // Post actions can rewrite the value by reference. A false result records an abort
            // instead of stopping the loop, so later items are still parsed.
            if (operation == RequestOperation.Read)
            {
                if (!this.ActionHandler.ExecuteVariableActions(callContext, null, VariableActionType.PostRead, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit), identifier, ref value, out actionResults))
                {
                    actionStatus = new ConfigurationStatus(ConfigurationStatusCode.PostReadActionAborted);
                }
            }
            else if (operation == RequestOperation.Write)
            {
                if (!this.ActionHandler.ExecuteVariableActions(callContext, null, VariableActionType.PostWriteVariableAction, workspaceDirector.GetWorkspaceHandle(WorkspaceId.Edit), identifier, ref value, out actionResults))
                {
                    actionStatus = new ConfigurationStatus(ConfigurationStatusCode.PostWriteActionAborted);
                }
            }
            // Good is the starting quality and stands only when no action aborted and a value is
            // present.
            DataQuality quality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
            if (actionStatus != null)
            {
                LogEntry entry = new LogEntry(string.Format("The Post {0} Action(s) aborted for ItemReference [{1}]. Setting DataQuality to {2}", operation, identifier.ToFullString(), actionStatus.StatusData), new List<string> { "General", "BuiltinSupport" }, TraceEventType.Warning);
                entry.ExtendedProperties.Add("Status", actionStatus);
                base.Logger.Log(entry);
                // An aborted post-action drops the value and marks it ValueOutOfRange carrying
                // the abort status, after logging a warning; it does not throw.
                value = null;
                // An aborted post-action drops the value and marks it ValueOutOfRange, carrying
                // the abort status, after logging a warning.
                quality = new DataQuality(QualityEnum.ValueOutOfRange, actionStatus, QualityEnum.Good);
            }
            else if (value == null)
            {
                // Reached when no action aborted but the value is null, whether the marshaller or
                // an action produced the null.
                quality = new DataQuality(QualityEnum.NotAvailable, null, QualityEnum.Good);
            }
            results.Add(new DdValueItem(identifier, value, quality));
        }
        return results;
    }
}

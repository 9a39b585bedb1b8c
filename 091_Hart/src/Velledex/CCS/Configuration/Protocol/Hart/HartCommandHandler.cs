/*
 * Encodes HART command requests into a byte payload and decodes device replies into value items,
 * using codecs looked up by variable type from the assemblers table plus a constant codec.
 * WriteHartCommand runs pre-read actions for read requests and gathers each request item's value
 * from the value being written, the call context or the workspace. It lets pre-write actions
 * change that value and appends its encoding to one shared ByteBuffer. TryParseHartResponse checks
 * the reply's command number and reports status items first. It then decodes the remaining reply
 * items in list order and runs post-read or post-write actions on each. Both methods assume the
 * transaction's item lists match the byte layout of the command data.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Command;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using ConfigurationStatus = Velledex.CCS.Fdi.Core.ConfigurationStatus;
using FdiConstants = Velledex.CCS.Fdi.Core.Constants;
using StatusException = Velledex.CCS.Common.Status.StatusException;

#endregion

namespace Velledex.CCS.Configuration.Protocol.Hart
{
    /// <summary>
    /// Builds and parses the data of HART commands.
    /// </summary>
    public class HartCommandHandler : HartCommandProcessor, IHartCommandHandler
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="HartCommandHandler"/> class.
        /// </summary>
        public HartCommandHandler(IEddService eddService, IActionHandler actionHandler, ILogger logger)
            : base(eddService, new FloatCodec(), new DoubleCodec(), new IntegerCodec(),
                new BitFieldCodec(), new ByteArrayCodec(), new BitFieldCodec(), new Base64Codec(),
                new BitFieldCodec(), new PaddedStringCodec(), new BitFieldCodec(), new DateTimeCodec(),
                new DateTimeCodec2(), new DefaultCodec(), new BitFieldCodec(),
                new AlternateCodec(), new Base64Variant('\0', true), new BitFieldCodec(),
                new BooleanCodec(), new ZeroPaddedStringCodec(), new BitFieldCodec(), new ByteCodec(),
                actionHandler, logger)
        {
        }

        #endregion

        #region Publics

        /// <summary>
        /// Builds the request data of a command.
        /// </summary>
        /// <param name="request">The command request.</param>
        /// <param name="workspaceDirector">The workspace director.</param>
        /// <param name="valueToWrite">The value to write.</param>
        /// <param name="context">The call handle context.</param>
        /// <param name="commandNumber">The command number to send.</param>
        /// <param name="commandData">The command data.</param>
        public void WriteHartCommand(ReferenceCommandRequest request, IWorkspaceDirector workspaceDirector,
            WriteValueInfo valueToWrite, CallHandleContext context, out uint commandNumber, out byte[] commandData)
        {
            // Both null checks run before any buffer or action work, so a bad call leaves no
            // partial state behind.
            if (request == null)
            {
                throw new ArgumentNullException("commandDefinition");
            }

            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }

            // These receive the action results through out parameters; each loop iteration
            // overwrites the previous list.
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> preReadChanges = null;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> preWriteChanges = null;

            // The buffer starts empty and grows through data.Offset, which the codecs and the
            // extended-command prefix advance; the final copy relies on that offset.
            var data = new ByteBuffer();
            commandNumber = request.Address;
            // For example, Address 1000 (0x03E8) writes the bytes 3 and 232 as a prefix, and the
            // frame is then sent as command 31; addresses below 254 are sent unchanged with no
            // prefix.
            if (request.Address >= 254)
            {
                // Extended commands carry the 16 bit command number in the data
                data.Buffer[data.Offset++] = Convert.ToByte(request.Address >> 8 & 255u);
                data.Buffer[data.Offset++] = Convert.ToByte(request.Address & 255u);
                commandNumber = 31u;
            }

            // Pre-read actions run only when the request is a read, once for each reference reply
            // item, before any request data is encoded.
            foreach (var replyItem in ((CommandRequest)request).GetTransaction().ReplyItems)
            {
                if (!(replyItem is ReferenceItem) || request.GetOperation() != RequestOperation.Read)
                {
                    continue;
                }

                var readItem = replyItem as ReferenceItem;
                object readValue = null;
                // The action handler gets the request's output identifiers and the device
                // workspace; a false result stops the whole command.
                if (!actionExecutor.ExecuteVariableActions(context, ((IdentifiedValueProvider)request).GetOutputIdentifiers(),
                        VariableActionType.PreRead,
                        workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                        readItem.ReferenceIdentifier,
                        ref readValue, out preReadChanges))
                {
                    throw new StatusException(
                        new ConfigurationStatus(
                            ConfigurationStatusCode.PreReadActionAborted), string.Format(
                            "The pre read action(s) aborted for ItemReference [{0}]",
                            readItem.ReferenceIdentifier.ToFullString()));
                }
            }

            // Request items are encoded in list order, so their order must match the byte order
            // the device expects.
            foreach (var requestItem in ((CommandRequest)request).GetTransaction().RequestItems)
            {
                if (requestItem is ReferenceItem)
                {
                    var item = requestItem as ReferenceItem;
                    // The parameter's type picks the codec and its size sets the default encoding
                    // width; an unknown type makes the dictionary lookup throw.
                    ParameterTypeAndSize paramTypeAndSize =
                        ConfigurationProvider.GetParameterTypeAndSize(item.ReferenceIdentifier, context);
                    var assemblerFunc = assemblers[paramTypeAndSize.Type];
                    var callContext = workspaceDirector.CallContextManager.GetCallContext(context.CallHandle);

                    object unscaledValue;
                    // A value passed in for this exact item takes priority over anything stored,
                    // so the value being written is what gets encoded.
                    if (valueToWrite != null && valueToWrite.ValueIdentifier.Equals(item.ReferenceIdentifier))
                    {
                        unscaledValue = valueToWrite.Value;
                    }
                    else
                    {
                        // Values already set in this call's context come next; only a null here
                        // falls through to the workspace.
                        unscaledValue = callContext.GetValue(item.ReferenceIdentifier);
                        if (unscaledValue == null)
                        {
                            // Get the value of this reference item from the workspace
                            Velledex.CCS.Common.Status.Status statusToInvoke = null;
                            var getValueSpecifier = new GetValueSpecifier((DdItemReferenceIdentifier)item.ReferenceIdentifier,
                                callContext.Workspace.WorkspaceHandle, context.Context);

                            // The Begin/End pair is used synchronously: the callback is empty and
                            // EndGetUnscaledValue blocks until the value is available.
                            var asyncResult = workspaceDirector.BeginGetUnscaledValue(getValueSpecifier, context,
                                result => { }, null);
                            var valueResult = workspaceDirector.EndGetUnscaledValue(asyncResult);
                            var acceptMissingValue = false;

                            // Only a usable, non-default value is taken directly; a default value
                            // means the workspace has no real value for the item yet.
                            if (valueResult.Quality.IsUsable && !valueResult.Quality.IsDefault)
                            {
                                unscaledValue = valueResult.Data;
                            }
                            else
                            {
                                // The outer quality's extra information becomes the status
                                // attached to the exception if no value is found.
                                statusToInvoke = valueResult.Quality.AdditionalInformation as Velledex.CCS.Common.Status.Status;
                                if (valueResult.Quality.IsDefault &&
                                    valueResult.Quality.AdditionalInformation is DataQuality innerQuality)
                                {
                                    // A value that fails validation, holds a bad enumeration or is
                                    // out of range is still encoded; the device is left to judge
                                    // it.
                                    if (innerQuality.Quality == QualityEnum.StatusError)
                                    {
                                        statusToInvoke = innerQuality.AdditionalInformation as Velledex.CCS.Common.Status.Status;
                                        if (statusToInvoke != null &&
                                            statusToInvoke.StatusData is ConfigurationStatusCode statusCode &&
                                            (statusCode == ConfigurationStatusCode.ValidationFailed ||
                                             statusCode == ConfigurationStatusCode.InvalidEnumerationValue ||
                                             statusCode == ConfigurationStatusCode.ValueOutOfRange))
                                        {
                                            unscaledValue = valueResult.Data;
                                        }
                                    }
                                    else if (innerQuality.Quality == QualityEnum.InvalidDataFromDevice &&
                                             paramTypeAndSize.Type == VariableTypeEnum.Password)
                                    {
                                        acceptMissingValue = true;
                                    }
                                }
                            }

                            // Any other missing value stops the command with
                            // ReadingPreRequisiteValueFailed, carrying the underlying status and
                            // the quality reached.
                            if (unscaledValue == null && !acceptMissingValue)
                            {
                                throw new StatusException(
                                    new ConfigurationStatus(
                                        ConfigurationStatusCode.ReadingPreRequisiteValueFailed,
                                        statusToInvoke), string.Format(
                                        "Command [{0}]/[{1}] - could not retrieve Value for [{2}] - [{3}]",
                                        commandNumber, ((CommandRequest)request).GetTransaction().TransactionNumber,
                                        item.ReferenceIdentifier.ToFullString(), valueResult.Quality.Quality));
                            }
                        }
                    }

                    // Pre-write actions run only for write requests and get the value by ref, so
                    // an action can replace what is encoded.
                    if (request.GetOperation() == RequestOperation.Write &&
                        !actionExecutor.ExecuteVariableActions(context, null, VariableActionType.PreWriteVariableAction,
                            workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                            item.ReferenceIdentifier,
                            ref unscaledValue, out preWriteChanges))
                    {
                        throw new StatusException(
                            new ConfigurationStatus(
                                ConfigurationStatusCode.PreWriteActionAborted), string.Format(
                                "The pre write action(s) aborted for ItemReference [{0}]",
                                item.ReferenceIdentifier.ToFullString()));
                    }

                    // For ByteString parameters the size is passed as is. For other types the
                    // width is in bits: an explicit item width, or else Size times 8, so a 4-byte
                    // float with no width gets 32.
                    uint writeSize = (uint)paramTypeAndSize.Size;
                    if (paramTypeAndSize.Type != VariableTypeEnum.ByteString)
                    {
                        writeSize = (item.Flag & ReferenceFlag.WidthPresent) != 0
                            ? (uint)item.Width
                            : (uint)(paramTypeAndSize.Size * 8);
                    }

                    try
                    {
                        // The codec appends the encoded value to the shared buffer at its current
                        // offset.
                        assemblerFunc.SetIndexedValue(unscaledValue, writeSize, data);
                    }
                    catch (Exception e)
                    {
                        // The failure is logged with the codec type, item and parameter type, then
                        // rethrown unchanged so callers still see the original exception.
                        var error =
                            "An exception occurred while calling the dataParser.MakeItem(). \n";
                        error += "parserType: {0}, item.ReferenceIdentifier: {1}, shapeType: {2}";
                        error = string.Format(error, assemblerFunc.GetType(),
                            item.ReferenceIdentifier.ToFullString(),
                            paramTypeAndSize.Type.ToString());
                        var logEntry =
                            new LogEntry(error, System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", e);
                        this.GetLogger().Log(logEntry);

                        throw;
                    }
                }
                else if (requestItem is ConstantInteger)
                {
                    // Constant integers go straight into the payload through the constant codec,
                    // without actions or value lookup.
                    var constant = requestItem as ConstantInteger;
                    constantCodec.SetValue(constant.Value, data);
                }
                else
                {
                    // Any item that is neither a reference nor a constant integer makes the
                    // command invalid.
                    var error = string.Format("Command: {0}/{1} has an invalid item", commandNumber,
                        ((CommandRequest)request).GetTransaction().TransactionNumber);
                    throw new StatusException(
                        new ConfigurationStatus(ConfigurationStatusCode.InvalidCommandItem), error);
                }
            }

            // Only the bytes written so far are copied out, since the buffer's backing array can
            // be longer than the encoded data.
            commandData = new byte[data.Offset];
            Buffer.BlockCopy(data.Buffer, 0, commandData, 0, data.Offset);
        }

        /// <summary>
        /// Parses the response of a command into response items.
        /// </summary>
        /// <param name="request">The command request.</param>
        /// <param name="hartResponseData">The response data.</param>
        /// <param name="workspaceDirector">The workspace director.</param>
        /// <param name="context">The call handle context.</param>
        /// <param name="commandNumber">The command number.</param>
        /// <param name="dataItems">The response items.</param>
        public bool TryParseHartResponse(ReferenceCommandRequest request, HartResponseData hartResponseData,
            IWorkspaceDirector workspaceDirector, CallHandleContext context, out uint commandNumber,
            out List<ParsedResponseEntry> dataItems)
        {
            // The same argument checks as in WriteHartCommand guard every later dereference.
            if (request == null)
            {
                throw new ArgumentNullException("commandDefinition");
            }

            if (hartResponseData == null)
            {
                throw new ArgumentNullException(nameof(hartResponseData));
            }

            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }

            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> writtenItemChanges = null;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> postReadChanges = null;
            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> postWriteChanges = null;

            // The raw payload is taken from the response base; it may be replaced below when a
            // two-byte extended prefix is stripped.
            var responseData = ((ResponseBase)hartResponseData).ResponseData;
            commandNumber = hartResponseData.HartCommand;

            // For extended commands the real number is read from the first two bytes, for example
            // 0x03 0xE8 gives 1000, and only the bytes after them are decoded as item data.
            if (request.Address >= 254)
            {
                // Extended commands carry the 16 bit command number in the data
                commandNumber = Convert.ToUInt32(responseData[0] << 8 | responseData[1]);
                var remainingData = new byte[responseData.Length - 2];
                Buffer.BlockCopy(responseData, 2, remainingData, 0, remainingData.Length);
                responseData = remainingData;
            }

            // A reply whose command number differs from the request's address is rejected before
            // any item is reported.
            if (request.Address != commandNumber)
            {
                throw new StatusException(new ConfigurationStatus(
                    ConfigurationStatusCode.CommandResponseMismatch));
            }

            dataItems = new List<ParsedResponseEntry>();
            var data = new ByteBuffer(responseData);
            var itemList = ((CommandRequest)request).GetTransaction().ReplyItems.ToList();
            if (itemList == null)
            {
                throw new StatusException(new ConfigurationStatus(
                    ConfigurationStatusCode.CommandDefinitionInvalid));
            }

            // The first two reply items are always treated as status slots: the first receives the
            // response code, the second the field device status. A transaction needs at least two
            // reply items, the first two being references.
            var itemObject = (ReferenceItem)itemList[0];
            byte communicationStatus = 0;
            byte responseCode = 0;
            // When bit 7 is set the byte is a communication status, with the low seven bits kept;
            // otherwise it is a response code. For example, 130 gives communication status 2 and
            // response code 0, while 5 gives response code 5.
            if ((hartResponseData.HartResponseCode & 128) != 0)
            {
                communicationStatus = (byte)(hartResponseData.HartResponseCode & 127);
            }
            else
            {
                responseCode = hartResponseData.HartResponseCode;
            }

            dataItems.Add(new DdValueItem(itemObject.ReferenceIdentifier, Convert.ToUInt32(responseCode),
                new DataQuality(QualityEnum.Good, null, QualityEnum.Good)));
            // The communication status has no reply item of its own and is reported under a fixed
            // device-specific identifier.
            var communicationStatusId = new IdedValueItemReferenceIdentifier(ConfigConstants.DeviceSpecificCommandCode,
                ItemTypeEnum.Variable);
            dataItems.Add(new DdValueItem(communicationStatusId, Convert.ToUInt32(communicationStatus),
                new DataQuality(QualityEnum.Good, null, QualityEnum.Good)));
            itemObject = (ReferenceItem)itemList[1];
            dataItems.Add(new DdValueItem(itemObject.ReferenceIdentifier,
                Convert.ToUInt32(hartResponseData.HartFieldDeviceStatus),
                new DataQuality(QualityEnum.Good, null, QualityEnum.Good)));

            // Burst mode is reported only if the device description defines the burst-mode item;
            // the lookup returns one result per requested id.
            var burstModeExists = ConfigurationProvider.DoItemsExist(
                new List<ItemId> { new ItemId(FdiConstants.BurstModeSelectId) }, context);
            if (burstModeExists.ElementAt(0))
            {
                dataItems.Add(new DdValueItem(FdiConstants.BurstModeSelectRefId, hartResponseData.BurstMode,
                    new DataQuality(QualityEnum.Good, null, QualityEnum.Good)));
            }

            var dataMissing = false;
            // A zero response code skips the lookup, so the reply data is always decoded.
            if (hartResponseData.HartResponseCode != 0)
            {
                CommandResponseCode commandResponseCode =
                    ConfigurationProvider.GetCommandResponseCodeByCommandItemId(context,
                        request.GetRequestId(),
                        ((CommandRequest)request).GetTransaction().TransactionNumber,
                        hartResponseData.HartResponseCode);

                // A Success-type code leaves the data in place. A warning never marks data
                // missing. A misc error marks it missing only when the payload is empty and the
                // transaction expects data items. Any other non-success type always marks it
                // missing.
                if (commandResponseCode.Type != ResponseCodeType.Success)
                {
                    if (commandResponseCode.Type == ResponseCodeType.MiscError ||
                        commandResponseCode.Type == ResponseCodeType.MiscWarning)
                    {
                        if (data.Buffer.Length == 0 && itemList.Count > 2 &&
                            commandResponseCode.Type == ResponseCodeType.MiscError)
                        {
                            dataMissing = true;
                        }
                    }
                    else
                    {
                        dataMissing = true;
                    }
                }
            }

            // This path returns true, while full decoding below returns false.
            if (dataMissing)
            {
                // With no data, every reference reply item is still reported, with a null value
                // and DeviceError quality, so callers see each expected item. Non-reference items are
                // skipped here.
                for (var itemIndex = 2; itemIndex < itemList.Count; itemIndex++)
                {
                    if (itemList[itemIndex] is ReferenceItem)
                    {
                        itemObject = itemList[itemIndex] as ReferenceItem;
                        dataItems.Add(new DdValueItem(itemObject.ReferenceIdentifier, null,
                            new DataQuality(QualityEnum.DeviceError, null, QualityEnum.Good)));
                    }
                }

                return true;
            }

            // For writes, request items that the device does not echo back still get their
            // post-write actions, using the value stored in the call context.
            if (request.GetOperation() == RequestOperation.Write)
            {
                foreach (var requestItem in ((CommandRequest)request).GetTransaction().RequestItems.ToList())
                {
                    if (!(requestItem is ReferenceItem))
                    {
                        continue;
                    }

                    var isReplied = false;
                    var writtenItem = requestItem as ReferenceItem;
                    // Indexes 0 and 1 are the status slots, so only reply items from index 2 on
                    // count as echoes.
                    for (var itemIndex = 2; itemIndex < itemList.Count; itemIndex++)
                    {
                        if (itemList[itemIndex] is ReferenceItem &&
                            (itemList[itemIndex] as ReferenceItem).ReferenceIdentifier.Equals(writtenItem.ReferenceIdentifier))
                        {
                            isReplied = true;
                            break;
                        }
                    }

                    if (isReplied)
                    {
                        continue;
                    }

                    object writtenValue = workspaceDirector.CallContextManager.GetCallContext(context.CallHandle)
                        .GetValue(writtenItem.ReferenceIdentifier);
                    // A failed post-write action here is only logged as a warning; parsing
                    // continues.
                    if (!actionExecutor.ExecuteVariableActions(context, null, VariableActionType.PostWriteVariableAction,
                            workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                            writtenItem.ReferenceIdentifier, ref writtenValue, out writtenItemChanges))
                    {
                        var status = new ConfigurationStatus(ConfigurationStatusCode.PostWriteActionAborted);
                        var logEntry = new LogEntry(
                            string.Format("The Post {0} Action(s) aborted for ItemReference [{1}].",
                                request.GetOperation(), writtenItem.ReferenceIdentifier.ToFullString()),
                            new List<string> { "General", "BuiltinSupport" },
                            System.Diagnostics.TraceEventType.Warning);
                        logEntry.ExtendedProperties.Add("Status", status);
                        this.GetLogger().Log(logEntry);
                    }
                }
            }

            // Data items are decoded one by one from the shared buffer in reply-list order, so an
            // item list out of step with the payload shifts every later value.
            for (var itemIndex = 2; itemIndex < itemList.Count; itemIndex++)
            {
                ParsedResponseEntry responseItem;
                if (itemList[itemIndex] is ReferenceItem)
                {
                    itemObject = itemList[itemIndex] as ReferenceItem;
                    ParameterTypeAndSize paramTypeAndSize =
                        ConfigurationProvider.GetParameterTypeAndSize(itemObject.ReferenceIdentifier, context);
                    var assemblerFunc = assemblers[paramTypeAndSize.Type];
                    // The read width follows the same rule as when writing: an explicit width in
                    // bits, or else Size times 8; the byte size is also passed to the codec.
                    var readSize = (itemObject.Flag & ReferenceFlag.WidthPresent) != 0
                        ? itemObject.Width
                        : paramTypeAndSize.Size * 8;
                    object value = assemblerFunc.GetIndexedValue((uint)readSize, data, paramTypeAndSize.Size);

                    ConfigurationStatus actionStatus = null;
                    // Post-read actions receive the request's output identifiers, while post-write
                    // actions receive none, as in the pre-action calls.
                    if (request.GetOperation() == RequestOperation.Read)
                    {
                        if (!actionExecutor.ExecuteVariableActions(context, ((IdentifiedValueProvider)request).GetOutputIdentifiers(),
                                VariableActionType.PostRead,
                                workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                                itemObject.ReferenceIdentifier, ref value, out postReadChanges))
                        {
                            actionStatus = new ConfigurationStatus(ConfigurationStatusCode.PostReadActionAborted);
                        }
                    }
                    else if (request.GetOperation() == RequestOperation.Write)
                    {
                        if (!actionExecutor.ExecuteVariableActions(context, null, VariableActionType.PostWriteVariableAction,
                                workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device),
                                itemObject.ReferenceIdentifier, ref value, out postWriteChanges))
                        {
                            actionStatus = new ConfigurationStatus(ConfigurationStatusCode.PostWriteActionAborted);
                        }
                    }

                    var quality = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                    // A failed post action drops the decoded value and reports StatusError quality
                    // with the action's status, and the failure is logged as a warning.
                    if (actionStatus != null)
                    {
                        var logEntry = new LogEntry(
                            string.Format(
                                "The Post {0} Action(s) aborted for ItemReference [{1}]. Setting DataQuality to {2}",
                                request.GetOperation(), itemObject.ReferenceIdentifier.ToFullString(),
                                actionStatus.StatusData),
                            new List<string> { "General", "BuiltinSupport" },
                            System.Diagnostics.TraceEventType.Warning);
                        logEntry.ExtendedProperties.Add("Status", actionStatus);
                        this.GetLogger().Log(logEntry);
                        value = null;
                        quality = new DataQuality(QualityEnum.StatusError, actionStatus, QualityEnum.Good);
                    }
                    else if (value == null)
                    {
                        // A successful decode that yields null is reported as InvalidDataFromDevice rather than
                        // Good.
                        quality = new DataQuality(QualityEnum.InvalidDataFromDevice, null, QualityEnum.Good);
                    }

                    responseItem = new DdValueItem(itemObject.ReferenceIdentifier, value, quality);
                }
                else
                {
                    // Non-reference reply items are decoded as constants and reported as
                    // ErrorResponseItem entries holding the integer read.
                    var constant = constantCodec.GetValue(data);
                    responseItem = new ErrorResponseItem((int)constant);
                }

                dataItems.Add(responseItem);
            }

            // Returning false marks a reply whose data items were decoded, as opposed to the true
            // result of the missing-data path.
            return false;
        }

        #endregion Publics    
    }
}

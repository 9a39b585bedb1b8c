/*
 * Declares a per-system handler that IHandlerProvider returns for a SystemId. It creates outgoing
 * requests (write, send and read) under a CallHandleContext. It also filters write values,
 * resolves and checks references, and decodes a device response into quality, parsed entries, a
 * timestamp and a communication status.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Creates the requests for a device and interprets its responses.
/// </summary>
public interface IWriteHandler
{
    Type ValueType { get; }

    /// <summary>
    /// itemValueProvider is passed by ref, so an implementation may replace the caller's provider.
    /// Results come back through asyncResult alongside the returned request pair.
    /// </summary>
    AsyncRefIdPair CreateWriteRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, WriteValueInfo writeValue, CallHandleContext context, RequestOperation requestOperation, ref IItemValueProvider itemValueProvider, AsyncResult<GetSourceValueResult> asyncResult, uint transactionId);

    /// <summary>
    /// Returns the quality directly, and hands back the parsed entries and timestamp through out
    /// parameters.
    /// </summary>
    DataQuality ParseResponseQuality(AsyncRefIdPair request, ResponseBase response, out List<ParsedResponseEntry> entries, out long timestamp);

    OperationRequest CreateSendRequest(CallHandleContext context, SendRequestPayload payload);

    OperationRequest CreateReadRequest(CallHandleContext context, uint commandNumber);

    IEnumerable<WriteValueInfo> FilterWriteValues(IEnumerable<WriteValueInfo> writeValues, CallHandleContext context);

    IdedValueItemReferenceIdentifier ResolveReference(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context);

    /// <summary>
    /// Uses the Try pattern: the out payload is meaningful only when true is returned.
    /// </summary>
    bool TryGetPayload(out SendRequestPayload payload);

    /// <summary>
    /// Uses the Try pattern: pendingReferences is meaningful only when true is returned.
    /// </summary>
    bool TryGetPendingReferences(CallHandleContext context, List<IdedValueItemReferenceIdentifier> referenceIdentifiers, out List<IdedValueItemReferenceIdentifier> pendingReferences);

    Velledex.CCS.Common.Status.Status InterpretCommunicationResult(AsyncRefIdPair request, ResponseBase response, out CommunicationResponse communicationResponse);

    bool IsReady { get; }

    bool IsReferenceSupported(IdedValueItemReferenceIdentifier referenceIdentifier);
}

/*
 * Declares a contract for item values: completing async source-value results, writing values,
 * handling calls, and looking up result batches by command identifier or alias.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;

public interface IItemValueProvider
{
    /// <summary>
    /// Callers may omit the operation source, which then defaults to an empty string.
    /// </summary>
    bool TryCompleteSourceValue(IdedValueItemReferenceIdentifier itemId, AsyncResult<GetSourceValueResult> result, string operationSource = "");

    bool TryWriteValue(IdedValueItemReferenceIdentifier itemId, string operationSource);

    bool TryHandleCall(IdedValueItemReferenceIdentifier itemId, AsyncResult<GetSourceValueResult> result, AsyncRefIdPair readResultAction, CallHandleContext context);

    DeviceResultBatch LookupItem(string targetCommandId);

    DeviceResultBatch LookupItemByAlias(string targetCommandId);
}

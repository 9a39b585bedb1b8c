/*
 * Declares the contract for scanning a device's source values: an asynchronous scan over a set of
 * reference identifiers on one system, a progress query, applying source values to references, and
 * adding or removing parameterless completion callbacks.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

/// <summary>
/// Controls the scanning of source values of a device.
/// </summary>
public interface IScanDeviceController
{
    Velledex.CCS.Common.Data.ScanDeviceProgress.ScanDeviceProgress GetScanDeviceProgress();

    void ApplySourceValues(IEnumerable<IdedValueItemReferenceIdentifier> referenceIdentifiers, IEnumerable<SourceValue> sourceValues);

    /// <summary>
    /// Returns void, so scan results reach the caller only through the supplied asyncResult.
    /// </summary>
    void ScanSourceValuesAsync(IEnumerable<IdedValueItemReferenceIdentifier> referenceIdentifiers, SystemId systemId, CallHandleContext context, AsyncResult<ScanDeviceSourceValueResult> asyncResult);

    void AddCompletedHandler(Action handler);

    void RemoveCompletedHandler(Action handler);
}

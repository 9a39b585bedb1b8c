/*
 * Extends the writable workspace with device-level operations: list counts and container element
 * lookup, an asynchronous device scan with progress reporting, config change counter checks, and a
 * task-based read of a single item. The scan follows the Begin/End asynchronous pattern, so the
 * IAsyncResult from BeginScanDevice is passed to EndScanDevice to obtain the ScanDeviceResult.
 * ScanDeviceProgressChangedNotifyEvent carries no data, so a handler calls GetScanDeviceProgress
 * to read the current progress.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

namespace Velledex.CCS.Fdi.Core
{
    public interface IDeviceWorkspace : IWritableWorkspace
    {
        uint GetActualListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context);
        /// <summary>
        /// Returns the identifiers of every element of a container, scoped to a system id.
        /// </summary>
        IList<IdedValueItemReferenceIdentifier> GetContainerAllElementRids(SystemId systemId, IdedNonValueItemReferenceIdentifier containerRid, CallHandleContext context);
        IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, CallHandleContext context, Common.Data.SystemId systemId, AsyncCallback callback, object state);
        ScanDeviceResult EndScanDevice(IAsyncResult asyncResult);

        event Action ScanDeviceProgressChangedNotifyEvent;
        Configuration.Interfaces.Results.GetScanDeviceProgressResult GetScanDeviceProgress();

        /// <summary>
        /// Answers whether the config change counter named by cccRefId is current for this call.
        /// </summary>
        bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId);
        /// <summary>
        /// Reports success as a bool and returns the counter value through an out parameter, so
        /// callers check the bool before using paramValue.
        /// </summary>
        bool ReadConfigChangeCounter(CallHandleContext context, IdedValueItemReferenceIdentifier refId, out ParameterValue paramValue);
        /// <summary>
        /// Takes a list of item identifiers and returns their config change counter identifiers
        /// through an out list, with a bool for success.
        /// </summary>
        bool GetConfigChangeCounterRefIds(CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds, out List<IdedValueItemReferenceIdentifier> cccRefIds);

        /// <summary>
        /// The task form of BeginGetSourceValue/EndGetSourceValue for the item. An item whose
        /// validity is false (isInvalid) is not read; its task completes at once with a null
        /// result. Cancelling the token source cancels the task.
        /// </summary>
        Task<GetSourceValueResult> GetSourceValueAsync(IdedValueItemReferenceIdentifier referenceIdentifier, bool isInvalid, CallHandleContext context, CancellationTokenSource cancellationTokenSource);
    }
}

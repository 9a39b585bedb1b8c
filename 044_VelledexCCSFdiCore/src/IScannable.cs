/*
 * Scans a device asynchronously. BeginScanDevice takes the system id and the reference ids to
 * scan, and EndScanDevice yields the result from its IAsyncResult.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    public interface IScannable
    {
        IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, CallHandleContext context, SystemId systemId, IEnumerable<IdedValueItemReferenceIdentifier> allScanRefIds, AsyncCallback callback, Object state);
        ScanDeviceSourceValueResult EndScanDevice(IAsyncResult asyncResult);
        /// <summary>
        /// The event carries no arguments, so a handler reads the current progress through
        /// GetScanDeviceProgress.
        /// </summary>
        event Action ScanDeviceProgressChangedNotifyEvent;
        GetScanDeviceProgressResult GetScanDeviceProgress();
    }
}
